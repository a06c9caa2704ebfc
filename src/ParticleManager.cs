/*
 * Stops every ParticleSystem on or under the listed objects. GetComponentsInChildren without
 * includeInactive misses systems on inactive objects.
 */
using UnityEngine;

public class ParticleManager : MonoBehaviour
{
    public GameObject[] particleSystems;
    public static ParticleManager instance;

    void Awake()
    {
        instance = this;
    }

    public void StopAll()
    {
        foreach (GameObject systemObject in particleSystems)
        {
            ParticleSystem[] systems = systemObject.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem system in systems)
            {
                system.Stop();
            }
        }
    }
}
