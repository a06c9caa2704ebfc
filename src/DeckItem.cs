/*
 * Draws one card row in a deck list. Configure sets the portrait, rarity frame, color bar and
 * stats from a CardData; for a spell it hides attack, defense and time and shows the spell text.
 * Flash fades an overlay out after a delay. The drag handlers pass pointer drags up to the
 * enclosing ScrollRect, so the list still scrolls when a drag starts on an item.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class DeckItem : MonoBehaviour {
	/// <summary>
	/// Indexed by the integer value of the card's rarity, so the order of this array must follow
	/// that enum.
	/// </summary>
	public Sprite[] frames;
	/// <summary>
	/// Indexed by the integer value of the card's color, so the order here must follow that enum.
	/// </summary>
	public Sprite[] colorBars;

	public CardData cardData;

	public Image frame;
	public Image colorBar;
	public TextMeshProUGUI cardName, time, attack, defense, cardCount, specialsText, spellText;
	public GameObject spellTime;
	public Tooltip specialsTooltip;

	public CanvasGroup flashElement;
	public Image portrait, portraitBg;
	Tween flashTween;
	/// <summary>
	/// The portrait's anchored position as laid out in the prefab, captured in Awake.
	/// </summary>
	Vector2 fgImagePos;
	public ShowCardDetail cardDetail;

	public Sprite[] attackSprites;
	public Image attackIcon;
	
	/// <summary>
	/// The last count passed to SetCount.
	/// </summary>
	public int runningCount = 0;
	
	void Awake () {
		fgImagePos = portrait.rectTransform.anchoredPosition;
	}

	public void SetCount (int newCount) {
		runningCount = newCount;
		cardCount.text = "<size=30>x</size>" + newCount.ToString ();
	}

	/// <summary>
	/// With no argument the stored cardData is drawn again, and the detail view gets it too.
	/// </summary>
	public void Configure (CardData cd = null) {
		if (cd != null) {
			cardData = cd;
		}
		// This runs before the null check, so when no card is held the detail view is given null
		// as well.
		cardDetail.cardData = cardData;

		if (cardData == null) {
			MyUtils.LogWarning ("card data for deck item " + this.name + " is null, returning");
			return;
		}
		
		portrait.sprite = cardData.MakeImage ();
		int rarityIndex = (int)cardData.rarity;
		frame.sprite = frames [rarityIndex];
		int colorIndex = (int)cardData.cardColor;
		colorBar.sprite = colorBars [colorIndex];
		cardName.text = cardData.displayName;
		time.text = cardData.playTime.ToString ();
		attack.text = cardData.attack.ToString ();
		defense.text = cardData.defense.ToString ();

		// The offset is added to the position saved in Awake, not the current one, so calling
		// Configure again does not shift the portrait further.
		Vector2 newImagePos = fgImagePos + cardData.armyViewOffset;
		portrait.rectTransform.anchoredPosition = newImagePos;
		attackIcon.sprite = attackSprites [(int)cardData.attackType];
		if (cardData.noAttack) {
			attackIcon.gameObject.SetActive (false);
			// For cards that do not attack, the attack icon is hidden and the attack text is
			// blanked.
			attack.text = string.Empty;
		}

		if (cardData.cardType == CardData.cardTypes.SPELL) {
			attack.transform.parent.gameObject.SetActive (false);
			defense.transform.parent.gameObject.SetActive (false);
			time.transform.parent.gameObject.SetActive (false);
			spellTime.SetActive (true);
			spellTime.GetComponentInChildren<TextMeshProUGUI> ().text = cardData.playTime.ToString ();
			specialsText.gameObject.SetActive (false);
			spellText.gameObject.SetActive (true);
			// Spell text is the first special's description with "#targets" replaced by the
			// spell's target count; for example, "Hit #targets units" with 3 targets becomes "Hit
			// 3 units".
			spellText.text = cardData.specials [0].description.Replace ("#targets", cardData.spellTargets.ToString ());
		} else {
			specialsText.text = cardData.MakeSpecialsText ();
			spellText.gameObject.SetActive (false);
			spellTime.SetActive (false);
		}

		if (specialsTooltip) {
			specialsTooltip.tooltipText = cardData.MakeSpecialsTooltip ();
		}
	} // end Configure()

	public void Flash (float delay) {
		// Completing a running tween jumps it to its end, so a new flash always starts again from
		// full opacity.
		if (flashTween != null)
			flashTween.Complete ();
		flashElement.gameObject.SetActive (true);
		flashElement.alpha = 1;
		flashTween = flashElement.DOFade (0, .3f).SetEase (Ease.Linear).SetDelay (delay);
	}

	public void OnDrag (PointerEventData data) {
		GetComponentInParent<ScrollRect> ().SendMessage ("OnDrag", data);
	} // end OnDrag
	
	public void OnDragEnd (PointerEventData data) {
		GetComponentInParent<ScrollRect> ().SendMessage ("OnEndDrag", data);
	} // end OnDragEnd

} // end class
