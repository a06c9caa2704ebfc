/*
 * Every frame, pins the chosen axes of the world position to fixedPosition and leaves the others
 * free, e.g. with only fixY on, y is held while x and z can move.
 */
using UnityEngine;

public class PositionFix : MonoBehaviour 
{
    public Vector3 fixedPosition;
    public bool fixX;
    public bool fixY;
    public bool fixZ;

    void Update()
    {
        Vector3 pos = transform.position;
        
        if (fixX)
        {
            pos.x = fixedPosition.x;
        }

        if (fixY)
        {
            pos.y = fixedPosition.y;
        }

        if (fixZ)
        {
            pos.z = fixedPosition.z;
        }
                
        transform.position = pos;
    }
}
