using UnityEngine;

public class SetAsLastSibling : MonoBehaviour 
{
    // Use this for initialization
	void Start () 
    {
        // In a UI canvas, the last sibling is drawn above its siblings.
        transform.SetAsLastSibling();
	}
	
}
