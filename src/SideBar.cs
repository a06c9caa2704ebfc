/*
 * Slides a side panel in from the right while shrinking another window to make room, and reverses
 * both on hide. The panel's resting position and the window's full size are captured on the first
 * Show and reused by every later Show and Hide. Hide depends on myRect and slideSound, which are
 * set in Show. When the shrink finishes, the arena scene is refreshed if one exists. After the
 * slide-out, the panel object is deactivated.
 */
using UnityEngine;
using DG.Tweening;

public class SideBar : MonoBehaviour {

	public RectTransform windowToShrink;

	public bool visible = false;

	public float animateTime = 0.35f;
	public float borderWidth = 20;

	RectTransform myRect;
	Vector2 initialAnchorPos = Vector2.zero;
	bool initialRecorded = false;

	public AudioClip slideSound;
	public string slideSoundName;
	public float slideVolume;

	public Ease animEase;

	Vector2 shrinkStartingSize;

	public void Show() {
		slideSound = BundleLoader.LoadSound(slideSoundName);
		SoundPlayer.instance.audioSource.PlayOneShot(slideSound, slideVolume);


		myRect = (RectTransform)transform;

		// The resting position and starting size are recorded on the first show only.
		if (!initialRecorded) {
			initialRecorded = true;
			initialAnchorPos = myRect.anchoredPosition;
			shrinkStartingSize = windowToShrink.sizeDelta;
		}

		Vector2 newPos = myRect.anchoredPosition;
		// The panel starts one and a half widths to the right: a 200-wide panel starts 300 units
		// right of its resting spot.
		newPos.x += myRect.rect.width * 1.5f;
		myRect.anchoredPosition = newPos;

		myRect.DOAnchorPos(initialAnchorPos, animateTime).SetEase(animEase);
		visible = true;

		Vector2 shrinkSize = shrinkStartingSize;
		// The window shrinks by the panel width plus the border: 800 wide, minus a 200 panel and a
		// 20 border, gives 580.
		shrinkSize.x -= myRect.rect.width + borderWidth;

		Vector2 pivot = windowToShrink.pivot;
		// A left pivot keeps the window's left edge fixed, so only its right side pulls in.
		pivot.x = 0f;
		windowToShrink.pivot = pivot;

		windowToShrink.DOSizeDelta(shrinkSize, animateTime).OnComplete(Refresh);
	}

	void Refresh() {
		if (ArenaSceneManager.instance) {
			ArenaSceneManager.instance.Refresh();
		}
	}

	public void Hide() {

		SoundPlayer.instance.audioSource.PlayOneShot(slideSound, slideVolume);

		// Finishes any running slide, so the exit tween starts from the settled position.
		myRect.DOComplete();

		Vector2 newPos = initialAnchorPos;

		newPos.x += myRect.rect.width * 1.5f;
		myRect.DOAnchorPos(newPos, animateTime).SetEase(animEase).OnComplete(HideEnd);

		windowToShrink.DOSizeDelta(shrinkStartingSize, animateTime);
		visible = false;
	}

	public void ToggleState() {
		if (visible) {
			Hide();
		}
		else {
			Show();
		}
	}

	void HideEnd() {
		gameObject.SetActive(false);
	}
}
