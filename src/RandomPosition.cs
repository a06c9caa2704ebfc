/*
 * Jitters the object each frame by a random amount per axis, up to offset units per second in
 * either direction, scaled by frame time.
 */
using UnityEngine;

public class RandomPosition : MonoBehaviour {

    public Vector3 offset;

    void Update()
    {
        Vector3 pos = transform.position;

        pos.x += Random.Range(-offset.x, offset.x) * Time.deltaTime;
        pos.y += Random.Range(-offset.y, offset.y) * Time.deltaTime;
        pos.z += Random.Range(-offset.z, offset.z) * Time.deltaTime;

        transform.position = pos;
    }
}
