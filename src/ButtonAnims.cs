/*
 * Gives a UI Button or Toggle on the same GameObject press, release and hover feedback: scale
 * tweens on two rects, sounds, a highlight overlay and a disabled overlay. Awake finds the Button
 * or Toggle and matches the disabled overlay to its interactable state. Start caches the
 * AudioSource of the Persistent object. Every feedback method returns early while the control is
 * not interactable, so Disable and Enable also switch the animations and sounds off and on.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ButtonAnims : MonoBehaviour {
    public RectTransform buttonRect;
    public RectTransform textRect;
    public AudioClip highlightSound;
    public float hightlightSoundVolume = 0;
    public AudioClip pressSound;
    public float pressSoundVolume = 0;
    public AudioClip releaseSound;
    public float releaseSoundVolume = 0;
    public float downScale = 0.98f;
    public float animTime = 0.05f;
    public GameObject highlightObject;
    public GameObject disableObject;
    /// <summary>
    /// Shared AudioSource taken from Persistent in Start. Until Start runs it is null, and the
    /// highlight and release sounds are skipped.
    /// </summary>
    private AudioSource myAudio;
    private Button myButton;
    private Toggle myToggle;
    /// <summary>
    /// Handles to the running scale tweens, so a new press can kill them before starting its own.
    /// </summary>
    private Tween buttonTween;
    private Tween textTween;

    private void Awake() {
        // The highlight overlay starts hidden and appears only through Highlight.
        if (highlightObject) {
            highlightObject.SetActive(false);
        }

        myButton = GetComponent<Button>();
        myToggle = GetComponent<Toggle>();

        // The Button is checked first, so when both components exist only the Button's state is
        // read. Disable and Enable follow the same precedence.
        if (myButton) {
            if (!myButton.interactable) {
                Disable();
            } else {
                Enable();
            }
        } else if (myToggle) {
            if (!myToggle.interactable) {
                Disable();
            } else {
                Enable();
            }
        }
    }

    void Start() {
        myAudio = Persistent.instance.GetComponent<AudioSource>();
    }

    public void Disable() {        
        if (myButton) {
            myButton.interactable = false;
        } else if (myToggle) {
            myToggle.interactable = false;
        }

        if (disableObject) {
            disableObject.SetActive(true);
        }
    }

    public void Enable() {
        if (myButton) {
            myButton.interactable = true;
        } else if (myToggle) {
            myToggle.interactable = true;
        }

        if (disableObject) {
            disableObject.SetActive(false);
        }
    }

    public void ButttonDown() {
        if (myButton) {
            if (!myButton.interactable) {
                return;
            }
        }

        if (myToggle) {
            if (!myToggle.interactable) {
                return;
            }
        }
        // Killing the previous tweens stops a half-finished release tween from fighting the new
        // press tween on the same rect.
        if (buttonTween != null) {
            DOTween.Kill(buttonTween);
        }
        if (textTween != null) {
            DOTween.Kill(textTween);
        }
        // For example, with downScale 0.98 and animTime 0.05, both rects shrink uniformly to 98%
        // in 50 ms.
        buttonTween = buttonRect.DOScale(downScale, animTime);
        textTween = textRect.DOScale(downScale, animTime);
        SoundPlayer.instance.Play(pressSound, pressSoundVolume);
    }

    public void ButtonUp() {
        if (myButton) {
            if (!myButton.interactable) {
                return;
            }
        }

        if (myToggle) {
            if (!myToggle.interactable) {
                return;
            }
        }
        if (buttonTween != null) {
            DOTween.Kill(buttonTween);
        }
        if (textTween != null) {
            DOTween.Kill(textTween);
        }
        buttonRect.DOScale(1f, animTime);
        textTween = textRect.DOScale(1f, animTime);
        // The release sound needs both a clip and the shared AudioSource. Stopping that source
        // cuts off any highlight one-shot it is playing before SoundPlayer plays the release clip.
        if (releaseSound && myAudio) {
            myAudio.Stop();
            SoundPlayer.instance.Play(releaseSound, releaseSoundVolume);
        }
    }

    public void Highlight() {
        if (myButton) {
            if (!myButton.interactable) {
                return;
            }
        }

        if (myToggle) {
            if (!myToggle.interactable) {
                return;
            }
        }

        if (myAudio) {
            // PlayOneShot layers over whatever the shared source is playing. With the default
            // volume of 0, the highlight is silent until a volume is set.
            myAudio.PlayOneShot(highlightSound, hightlightSoundVolume);
        }

        if (highlightObject) {
            highlightObject.SetActive(true);
        }
    }

    /// <summary>
    /// Like the other handlers, it does nothing while the control is not interactable.
    /// </summary>
    public void UnHighlight() {
        if (myButton) {
            if (!myButton.interactable) {
                return;
            }
        }

        if (myToggle) {
            if (!myToggle.interactable) {
                return;
            }
        }
        if (highlightObject) {
            highlightObject.SetActive(false);
        }
    }
}
