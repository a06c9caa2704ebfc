using UnityEngine;

///<summary>
/// Rotates an object constantly. Note: if this is applied to an object with a rigidbody, the physics will cause weird side effects!
///</summary>
public class RotateOverTime : MonoBehaviour 
{
    public Vector3 rotateSpeed;
    public float duration;
    Vector3 rotateVector;
    public float rotateVariance = 0.2f;
    public bool randomNegative = true;

    void Start()
    {
        Recalculate();

        if(duration > 0)
        {
            // Removes only this component, which stops rotation and leaves the object.
            Destroy(this, duration);
        }
    }

    public void Recalculate()
    {
        // Variance only increases the magnitude. A speed of 10 with variance 0.2 gives 10 to 12.
        // Each call compounds on the stored speed.
        rotateSpeed.x = rotateSpeed.x * (1 + (Random.value * rotateVariance));
        rotateSpeed.y = rotateSpeed.y * (1 + (Random.value * rotateVariance));
        rotateSpeed.z = rotateSpeed.z * (1 + (Random.value * rotateVariance));

        if (randomNegative)
        {
            // Flips all axes together, so the object reverses direction without changing its axis.
            if (Random.value < 0.5f)
            {
                rotateSpeed = -1 * rotateSpeed;
            }
        }

    }

    // Update is called once per frame
    void Update()
    {
        float timeDelta = Time.deltaTime;

        // rotateSpeed is in degrees per second. Transform.Rotate uses local space by default.
        rotateVector.x = rotateSpeed.x * timeDelta;
        rotateVector.y = rotateSpeed.y * timeDelta;
        rotateVector.z = rotateSpeed.z * timeDelta;

        transform.Rotate(rotateVector);
    }
}
