/*
 * Makes a UI Image's color swing back and forth between color1 and color2 without end. Each leg
 * takes animTime with animEase, and the next leg starts from the tween's OnComplete.
 */
using UnityEngine;
using DG.Tweening;

public class ColorCycle : MonoBehaviour {

    UnityEngine.UI.Image myImage;
    bool cycleStart = true;
    public Color color1;
    public Color color2;
    public float animTime;
    public Ease animEase = Ease.Linear;

    void Start () {
        myImage = GetComponent<UnityEngine.UI.Image>();
        NextCycle();
    }

    void NextCycle () {
        if (cycleStart) {
            myImage.color = color1;
            myImage.DOColor(color2, animTime).SetEase(animEase).OnComplete(NextCycle);
        } else {
            myImage.color = color2;
            myImage.DOColor(color1, animTime).SetEase(animEase).OnComplete(NextCycle);
        }
        // The flag flips after the tween starts, so the next callback runs the other way. The
        // first leg always goes from color1 to color2.
        cycleStart = !cycleStart;
    }

}
