using UnityEngine;

/// <summary>
/// Attaching this script to a UI widget will make it tilt based on mouse position.
/// </summary>

public class TiltWindow : MonoBehaviour
{
	// Range of the rotation
	public Vector2 range = new Vector2(5f, 3f);

	Transform mTrans;
	Quaternion mStart;
	Vector2 mRot = Vector2.zero;

	void Start ()
	{
		mTrans = transform;
		mStart = mTrans.localRotation;
	}

	void Update ()
	{
		Vector3 pos = Input.mousePosition;

		float halfWidth = Screen.width * 0.5f;
		float halfHeight = Screen.height * 0.5f;
		// Maps the mouse to -1..1 around the screen centre; positions outside the screen clamp to
		// the edge.
		float x = Mathf.Clamp ((pos.x - halfWidth) / halfWidth, -1f, 1f);
		float y = Mathf.Clamp ((pos.y - halfHeight) / halfHeight, -1f, 1f);
		// Moves a fraction of the way each frame, so the tilt trails the mouse smoothly.
		mRot = Vector2.Lerp (mRot, new Vector2 (x, y), Time.deltaTime * 5f);

		// Applied on top of the starting rotation, so the tilt never exceeds range degrees from
		// it.
		mTrans.localRotation = mStart * Quaternion.Euler (-mRot.y * range.y, mRot.x * range.x, 0f);
	}
}
