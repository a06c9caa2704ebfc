/*
 * Publishes the most recently awakened instance through a static field.
 */
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public static UICamera instance;
    void Awake()
    {
        instance = this;
    }
}
