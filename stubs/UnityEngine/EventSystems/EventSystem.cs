// Stand-in for Unity's event system components (UnityEngine.EventSystems; the Unity engine is not here): the
// current EventSystem with its selected object, and EventTrigger, which the game only switches on and off.
using UnityEngine;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        // Every Unity scene of the game holds an EventSystem; the missing scene files give none, so a shared one
        // stands in when no enabled EventSystem is live.
        static EventSystem shared;

        static EventSystem() { Engine.ResetHooks += () => shared = null; }

        public static EventSystem current
        {
            get
            {
                foreach (EventSystem e in Engine.FindObjects<EventSystem>(false))
                    if (e.enabled) return e;
                return shared ?? (shared = new EventSystem());
            }
        }

        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }

        // No pointer is here, so it is over nothing.
        public bool IsPointerOverGameObject() { return false; }
    }

    public class EventTrigger : MonoBehaviour { }
}
