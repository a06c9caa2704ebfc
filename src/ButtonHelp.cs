/*
 * Forwards a UI press to HelpManager to show help.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonHelp : MonoBehaviour {
    
    public void Activate() {
        HelpManager.instance.ShowHelp();
    }
}
