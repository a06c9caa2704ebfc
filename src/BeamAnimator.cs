/*
 * Animates a LineRenderer beam in one of two ways: by cycling its texture through BeamFrames with
 * an F3DTime timer, or by scrolling its texture offset every frame when AnimateUV is set.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))] 
public class BeamAnimator : MonoBehaviour 
{
	public LayerMask layerMask;
    public Texture[] BeamFrames;
    public float FrameStep;
    
    public bool AnimateUV = false;
    public float UVTime;

	private LineRenderer lineRenderer;
	private RaycastHit hitPoint;
    private int frameNo = 0;
    private int FrameTimerID;

    private float beamLength;
    private float initialBeamOffset;

	void Awake()
	{
		lineRenderer            = GetComponent<LineRenderer>();
        if (!AnimateUV)
        {
            if (BeamFrames.Length > 0)
            {
                lineRenderer.material.mainTexture = BeamFrames[0];
            }
        }
        // A random phase keeps beams created together from scrolling in step.
        initialBeamOffset       = UnityEngine.Random.Range(0f, 5f);
	}

    void OnSpawned()
    {
        if (BeamFrames.Length > 1)
        {
            Animate();
        }
    }

    /// <summary>
    /// Rewinds the frame counter and removes any registered frame timer. A value of -1 marks that
    /// no timer is held.
    /// </summary>
    void OnDespawned()
    {
        frameNo = 0;
        if (FrameTimerID != -1)
        {
            F3DTime.time.RemoveTimer(FrameTimerID);
            FrameTimerID = -1;
        }
    }

    private void OnFrameStep()
    {
        lineRenderer.material.mainTexture = BeamFrames[frameNo];
        frameNo++;
        if (frameNo == BeamFrames.Length)
        {
            frameNo = 0;
        }
    }

    void Animate()
    {
        if (BeamFrames.Length > 1)
        {
            frameNo = 0;
            lineRenderer.material.mainTexture = BeamFrames[frameNo];
            // Frame 0 is already shown, so the timer is passed BeamFrames.Length - 1. Setting
            // frameNo to 1 makes the first OnFrameStep show frame 1; with 4 frames the callbacks
            // show 1, 2 and 3, and frameNo then wraps to 0.
            FrameTimerID = F3DTime.time.AddTimer(FrameStep, BeamFrames.Length - 1, OnFrameStep);
            frameNo = 1;
        }
    }

	void Update()
	{
		if (AnimateUV)
		{
			// UVTime is the scroll speed in texture widths per second along U.
			lineRenderer.material.SetTextureOffset ("_MainTex", new Vector2(Time.time * UVTime + initialBeamOffset, 0));
		}		
	}

}
