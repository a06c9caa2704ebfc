/*
 * Gives a UI element a highlight that fades in on pointer enter and out on exit, with optional
 * hover and click sounds played through SoundPlayer.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;

//for the game UI buttons.  glows on rollover.

public class RolloverHighlight : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler {

    public Image highlightObject;
    public AudioClip highlightSound;
    public AudioClip clickSound;
    public float fadeTime = 0.4f;
    public float soundVolume = 0.5f;
    public float clickVolume = 0.5f;

    public void Awake () {
        Color c = highlightObject.color;
        // Starts fully transparent so the highlight shows only on hover.
        c.a = 0f;
        highlightObject.color = c;
    }

    public void OnPointerEnter (PointerEventData eventData) {
        // Finishes any running fade first, so the new one starts from a settled alpha instead of
        // competing with the old tween.
        highlightObject.DOComplete ();
        highlightObject.DOFade (1f, fadeTime);
        if (highlightSound)
            SoundPlayer.instance.Play (highlightSound, soundVolume);
    }

    public void OnPointerExit (PointerEventData eventData) {
        highlightObject.DOComplete ();
        highlightObject.DOFade (0f, fadeTime);
    }

    public void OnPointerClick(PointerEventData eventData) {
        if (clickSound)
            SoundPlayer.instance.Play (clickSound, clickVolume);
    }
}
