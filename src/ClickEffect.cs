/*
 * Spawns an effect prefab at the world point under the cursor each time the left mouse button is
 * pressed.
 */
using UnityEngine;

public class ClickEffect : MonoBehaviour {

    public GameObject effectPrefab;
    public float effectZ;
    bool mouseDown;

    void Update () {
        if (Input.GetMouseButtonDown(0)) {
            // The flag is cleared only on release, so one press spawns at most one effect.
            if (!mouseDown) {
                mouseDown = true;
                GameObject effect = Instantiate (effectPrefab);
                Vector3 m = Input.mousePosition;
                // ScreenToWorldPoint uses z as the distance from the camera, so effectZ sets how
                // deep the effect appears.
                m.z = effectZ;
                Vector3 worldBlockPosition = Camera.main.ScreenToWorldPoint(m);
                effect.transform.position = worldBlockPosition;
            }
        } else if (Input.GetMouseButtonUp(0)) {
            mouseDown = false;
        }
    }


}
