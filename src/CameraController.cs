using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Orthographic map camera. Drags and pinches move cameraOffset or zoom targets, and Update eases
/// the transform and the orthographic size toward them, so input never writes the camera position
/// directly.
/// </summary>
public class CameraController : MonoBehaviour {

    private const string event_SmoothingValue = "Slider - Smoothing Value";

    private const string event_FollowDistance = "Slider - Camera Zoom";

    public static CameraController instance;

    private Transform cameraTransform;                        
    private Transform dummyTarget;
    public Transform CameraTarget;                            

    private Camera myCamera;
    public Camera uiCamera;
    public float FollowDistance = 30f;
    public float MaxFollowDistance = 100f;
    public float MinFollowDistance = 2f;
    public float MinElevationAngle = 0f;

    public float cameraSize = 25;
    float cameraSizeTarget = 25;
    public int pinSelectCameraZoom = 15;
    public float maxCameraSize = 35f;
    public float minCameraSize = 15f;
    public float csMouseWheelSensitivity = 1.0f;            // camera zoom sensitivity to mouse wheel
    public float csPinchZoomSensitivity = 1.0f;             // camera zoom sensitivity to pinch zoom 
    public float csTimeDelta = 0.1f;                        // interp time delta for camera zoom

    // Elevation angle of the camera from the floor
    public float ElevationAngle = 30f;
    //Maximum value of the elevation angle
    public float MaxElevationAngle = 85f;


    public bool movingToTarget;                             //True while moving towards the tagged Target

    //How quickly the camera movement is done. Lower number = faster.
    public float MovementSmoothingValue = 25f;

    // smoothing for touch drags
    public float TouchDragSmoothing = 3f;

    //How quickly the camera rotation is done. Lower number - faster.
    public float RotationSmoothingValue = 5f;

    // Offset at which the camera target point is
    public Vector2 targetOffset;
    public float MoveSensitivity = 0.06f;
    public float TouchMoveSensitivity = 1f;
    private Vector3 desiredPosition;
    private Vector3 startingOffset;
    private Vector3 currentVelocity = Vector3.zero;
    private Vector3 cameraOffset;

    // Input from mouse related to camera movement
    private float mouseX;
    private float mouseY;
    private float mouseWheel;

    public bool isDragging = false;
    private bool touchDragging = false;
    public bool mouseDown = false;

    public Vector2 dragStart;

    private bool m_controlsEnabled = true;

    public bool controlsEnabled
    {
        get
        {
            return m_controlsEnabled;
        }
        set
        {
            m_controlsEnabled = value;
        }
    }

    public PlayMakerFSM notifyFSM;

    public MissionPin selectedPin;

    void Awake()
    {
        // On mobile, touches would otherwise also raise mouse-button input, so one tap could run
        // both the mouse pick path and the touch pick path below.
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            // pin touching was making things difficult
            Input.simulateMouseWithTouches = false;
        }

        //Assign the current transform
        cameraTransform = transform;
        // The last CameraController to wake becomes the shared instance. Only one should exist in
        // a scene.
        instance = this;

        myCamera = GetComponent<Camera>();
    }

    // Use this for initialization
    void Start()
    {
        //Set elevation
        Vector3 newRot = transform.rotation.eulerAngles;
        newRot.x = ElevationAngle;
        transform.rotation = Quaternion.Euler(newRot);

        // zoom 
        myCamera.orthographicSize = maxCameraSize;
        // The camera starts at maxCameraSize and eases down to cameraSize, which gives an opening
        // zoom-in.
        cameraSizeTarget = cameraSize;

    }

    /// <summary>
    /// Input runs first, so a drag or pin pick made this frame already moves the desired position
    /// in the same frame.
    /// </summary>
    void Update()
    {
        // get in put to update desired camera location
        GetPlayerInput();


        //Should the cam be moving to its target
        if (movingToTarget)
        {
            if (CameraTarget)
            {
                // update our desired position of camera in world space
                desiredPosition = CameraTarget.position + cameraOffset + Quaternion.Euler(ElevationAngle, 0f, 0f) * new Vector3(0f, 0f, -FollowDistance);

                // handle touch dragging and zloom in/out smoothly
                if (touchDragging)
                {
                    // Both smoothing values are scaled by 0.02 into SmoothDamp times in seconds.
                    // The default 3 gives 0.06 s for touch drags and 25 gives 0.5 s otherwise, so
                    // a finger drag tracks closely.
                    cameraTransform.position = Vector3.SmoothDamp(cameraTransform.position, desiredPosition, ref currentVelocity, TouchDragSmoothing * 0.02f);
                }
                else
                {
                    cameraTransform.position = Vector3.SmoothDamp(cameraTransform.position, desiredPosition, ref currentVelocity, MovementSmoothingValue * 0.02f);
                }

                // if we are within a tollerance then we are at our location
                if ((MyUtils.Distance(desiredPosition, cameraTransform.position) < 0.1f) && !isDragging)
                {
                    movingToTarget = false;
                }
            } else
            {
                // A null target stops movement. Without this, the target's position would be read
                // every frame.
                movingToTarget = false;
            }
        }

        // smooth the camera zoom
        cameraSize += (cameraSizeTarget - cameraSize) * (Time.deltaTime * csTimeDelta);
        myCamera.orthographicSize = cameraSize;
    }

    // Sets the Target 
    public void SetTarget(Transform newTarget)
    {
        // newTarget must not be null, because its name is read before anything else.
        MyUtils.Log("setting target to " + newTarget.name);
        CameraTarget = newTarget;

        // Selecting a pin discards any offset built up by dragging, so the pin ends up centred
        // plus targetOffset.
        cameraOffset = targetOffset;
        desiredPosition = CameraTarget.position + Quaternion.Euler(ElevationAngle, 0f, 0f) * new Vector3(0f, 0f, -FollowDistance);

        movingToTarget = true;
    }

    /// <summary>
    /// This clamps to the size limits. The int parameter means only whole sizes can be requested.
    /// </summary>
    public void CameraZoomTo(int newSize)
    {
        cameraSizeTarget = newSize;
        if (cameraSizeTarget > maxCameraSize)
        {
            cameraSizeTarget = maxCameraSize;
        }
        else if (cameraSizeTarget < minCameraSize)
        {
            cameraSizeTarget = minCameraSize;
        }
    }

    // Get Player input
    void GetPlayerInput()
    {
        // Disabled controls also skip the button-release branch, so isDragging and mouseDown keep
        // their last values until controls come back.
        if (!controlsEnabled)
        {
            return;
        }

        mouseWheel = Input.GetAxis("Mouse ScrollWheel");
        // Assigning to a float is harmless here. The value is only compared with 1 and 2.
        float touchCount = Input.touchCount;

        // mouse wheel move
        if (mouseWheel < -0.01f|| mouseWheel > 0.01f)
        {
            movingToTarget = true;
            // Both the follow distance (25 units per wheel unit) and the orthographic size change.
            // Only the size affects what an orthographic camera shows, but the distance also moves
            // the desired position along the view axis.
            FollowDistance -= (mouseWheel * 25f);

            // zoom in and outward with the mouse wheel
            cameraSizeTarget -= mouseWheel * csMouseWheelSensitivity;
            cameraSizeTarget = Mathf.Clamp(cameraSizeTarget, minCameraSize, maxCameraSize);

            FollowDistance = Mathf.Clamp(FollowDistance, MinFollowDistance, MaxFollowDistance);
        }

        // This if for getting mouse clicks.
        if (Input.GetMouseButton(0))
        {
            // mouseDown latches for the whole press, so holding the button picks or starts a drag
            // only once. The latch is cleared only when the button is released.
            if (!isDragging && !mouseDown && !EventSystem.current.IsPointerOverGameObject()) // don't let allow click through UI item
            {
                movingToTarget = true;
                mouseDown = true;

                // check if we hit a pin
                Ray ray = uiCamera.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                // 23552 is a layer mask bitfield. It limits the 300-unit ray to particular layers.
                if (Physics.Raycast(ray, out hit, 300f, 23552))
                {
                    MissionPin mp = hit.transform.GetComponent<MissionPin>();
                    // On mouse input, CanSelect is checked. A hit on an unselectable pin falls
                    // through to a drag instead.
                    if (mp && mp.CanSelect())
                    {
                        // The comparison must happen before selectedPin is overwritten, or a
                        // repeat click could never be detected.
                        bool sameSelected = mp == selectedPin;
                        selectedPin = mp;
                        SetTarget(selectedPin.transform);
                        MissionSceneManager.instance.SelectMission(selectedPin);

                        CameraZoomTo(pinSelectCameraZoom);

                        if (sameSelected)
                        {
                            notifyFSM.SendRemoteFsmEvent("MISSION_PIN_SAME_SELECTED");
                        }
                        else
                        {
                            notifyFSM.SendRemoteFsmEvent("MISSION_PIN_NEW_SELECTED");
                            selectedPin.PlaySelectSound();
                        }

                    }
                    else
                    {
                        isDragging = true;
                        movingToTarget = true;

                        selectedPin = null;
                        // Drags are absolute from the press point. The offset is recomputed from
                        // startingOffset each frame rather than accumulated.
                        startingOffset = cameraOffset;
                        dragStart = Input.mousePosition;
                    }
                }
                // if we didn't select a pin then start drag
                else
                {
                    isDragging = true;
                    movingToTarget = true;

                    startingOffset = cameraOffset;
                    dragStart = Input.mousePosition;
                }
            }
        }
        else
        {
            isDragging = false;
            mouseDown = false;
            touchDragging = false;
        }

        // handle drag calecs
        if (isDragging)
        {
            Vector2 dragCurr = Input.mousePosition;

            // ratio of zoom size to max zoom
            float zoomRatio = cameraSize / maxCameraSize;
            // used to multiply smt by cam aspect ratio (x will be lower at right and left bounds)
            float camAspect = Camera.main.aspect;

            // handle aspect ratio
            Vector3 viewportMod = Camera.main.ScreenToViewportPoint((dragCurr - dragStart));
            // This puts horizontal and vertical viewport travel on the same scale. Without it,
            // horizontal drags would move less than vertical ones on wide screens.
            viewportMod.x *= camAspect;

            // create a direction to move the camera offset 
            cameraOffset.x = startingOffset.x - viewportMod.x * MoveSensitivity * zoomRatio;
            cameraOffset.y = startingOffset.y - viewportMod.y * MoveSensitivity * zoomRatio;

        }

        // touches
        if (touchCount == 2)
        {
            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);

            Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

            float prevMagnitude = (touchZeroPrevPos - touchOnePrevPos).magnitude;
            float currentMagnitude = (touchZero.position - touchOne.position).magnitude;

            // A positive difference means the fingers moved together, so the zoom goes out and the
            // size grows.
            float difference = prevMagnitude - currentMagnitude;

            if (difference > 0.01f || difference < -0.01f)
            {
                FollowDistance += difference * 0.25f;
                FollowDistance = Mathf.Clamp(FollowDistance, MinFollowDistance, MaxFollowDistance);

                // zoom effects on pinch zoom
                cameraSizeTarget += difference * csPinchZoomSensitivity;
                cameraSizeTarget = Mathf.Clamp(cameraSizeTarget, minCameraSize, maxCameraSize);
            }
        }
        else if (touchCount == 1)
        {

            // slide dragging
            Touch onlyTouch = Input.GetTouch(0);
            if (onlyTouch.phase == TouchPhase.Moved)
            {
                // The one-finger drag accumulates the per-frame delta in pixels, unlike the mouse
                // drag, which works in viewport units from a start point.
                float zoomRatio = cameraSize / maxCameraSize;

                Vector2 deltaPosition = Input.GetTouch(0).deltaPosition;
                cameraOffset.x -= deltaPosition.x * TouchMoveSensitivity * zoomRatio;
                cameraOffset.y -= deltaPosition.y * TouchMoveSensitivity * zoomRatio;

                movingToTarget = true;
                isDragging = true;
                touchDragging = true;
            }

            // tap to select
            else if (onlyTouch.phase == TouchPhase.Began)
            {
                Vector3 mpos = Input.GetTouch(0).position;
                // The touch path casts from Camera.main and checks no CanSelect or UI blocking,
                // unlike the mouse path, which uses uiCamera.
                Ray ray = Camera.main.ScreenPointToRay(mpos);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit, 300f, 23552))
                {
                    MyUtils.Log("Touch hit something ");
                    MissionPin mp = hit.transform.GetComponent<MissionPin>();
                    if (mp)
                    {
                        MyUtils.Log("Mp = " + mp);
                        bool sameSelected = selectedPin == mp;
                        selectedPin = mp;
                        SetTarget(selectedPin.transform);
                        MissionSceneManager.instance.SelectMission(selectedPin);

                        if (sameSelected)
                        {
                            notifyFSM.SendRemoteFsmEvent("MISSION_PIN_SAME_SELECTED");
                        }
                        else
                        {
                            notifyFSM.SendRemoteFsmEvent("MISSION_PIN_NEW_SELECTED");
                            selectedPin.PlaySelectSound();
                        }
                    }
                }
            }
        }
    }

    public void ZoomIn()
    {
        movingToTarget = true;
        // Fixed steps of 10 are clamped. Starting from 25, ZoomIn reaches the 15 floor in one
        // step.
        FollowDistance -= 10;
        // zoom in by a fixed step
        cameraSizeTarget -= 10;
        cameraSizeTarget = Mathf.Clamp(cameraSizeTarget, minCameraSize, maxCameraSize);

        FollowDistance = Mathf.Clamp(FollowDistance, MinFollowDistance, MaxFollowDistance);
    }

    public void ZoomOut()
    {
        movingToTarget = true;
        FollowDistance += 10;
        // zoom out by a fixed step
        cameraSizeTarget += 10;
        cameraSizeTarget = Mathf.Clamp(cameraSizeTarget, minCameraSize, maxCameraSize);

        FollowDistance = Mathf.Clamp(FollowDistance, MinFollowDistance, MaxFollowDistance);
    }

    public void InitialZoomEffect()
    {
        cameraSize = maxCameraSize;
    }
}
