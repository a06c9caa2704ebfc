/*
 * Shows the player's star count against maxStars and builds a tooltip that also states how many
 * more stars the next hero reward needs. On hover the tooltip pops in with a scale tween; on exit
 * it hides.
 */
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;
using DG.Tweening;

public class StarsCollected : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {

	public TextMeshProUGUI starsText;

	public GameObject toolTipObj;
	public TextMeshProUGUI tooltipText;

	public int maxStars = 30;

	void Start() {
		// Cast to int, which drops any fractional part.
		int starsEarned = (int)Player.instance.starsCollected;
		starsText.text = "<sprite=10> " + starsEarned + "/" + maxStars;
		tooltipText.text = "You have collected <color=white>" + starsEarned + "</color>/<color=white>" + maxStars 
						+ "</color> challenge stars on this island.";

		HeroData nextReward = HeroManager.instance.CheckNextStarReward();
		if (nextReward) {
			// Example: an unlockCost of 20 with 12 stars earned reads 8 more needed.
			int needed = nextReward.unlockCost - starsEarned;
			tooltipText.text += "\n<color=white>" + needed + "</color> more <sprite=10> needed to unlock the hero <color=purple>" + nextReward.displayName + "</color>.";
		}

		toolTipObj.SetActive(false);
	}

	public void OnPointerEnter(PointerEventData eventData) {
		toolTipObj.SetActive(true);
		// Finishes any running tween before resetting the scale, so a quick re-enter starts again
		// from zero.
		toolTipObj.transform.DOComplete();
		toolTipObj.transform.localScale = Vector3.zero;
		toolTipObj.transform.DOScale(1f, 0.2f);
	}

	public void OnPointerExit(PointerEventData eventData) {
		toolTipObj.SetActive(false);
	}

}
