/*
 * Scales a chat panel in and out over 0.35 seconds; Awake publishes a static instance, and a
 * visibility flag lets Toggle choose the opposite action.
 */
using UnityEngine;
using DG.Tweening;

public class ChatPanel : MonoBehaviour
{
    public CanvasGroup panel;
    public static ChatPanel instance;
    bool visible = false;

    // -----------------------------------
    void Awake()
    {
        instance = this;
    }
    
    // Use this for initialization
    void Start ()
	{
	   
	}
	
	public void Show()
	{
	    panel.gameObject.SetLayerRecursively(0);
        panel.DOComplete();
        // Starts from zero scale on every show so the grow tween always runs the full 0 to 1
        // range.
        panel.transform.localScale = Vector3.zero;
        panel.transform.DOScale(1, 0.35f).SetEase(Ease.InExpo);
        visible = true;
	}

    //-------------------------
    public void Hide()
    {
        panel.DOComplete();
        panel.transform.DOScale(0, 0.35f).SetEase(Ease.OutExpo).OnComplete(EndHide);
        visible = false;
    }
    
    // ------------------------
    public void Toggle()
    {
        if (visible) Hide();
        else Show();
    }

    // ---------------------------
    void EndHide()
    {
   
    }

}
