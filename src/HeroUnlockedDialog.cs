/*
 * Shows a modal announcing an unlocked hero from unlockedHero, which must be set before Show. OK
 * closes it and tells a PlayMaker FSM when one is assigned.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class HeroUnlockedDialog : MonoBehaviour
{
	public static HeroUnlockedDialog instance;
	public HeroData unlockedHero;
	public TextMeshProUGUI titleText;
	public TextMeshProUGUI heroName;
	public TextMeshProUGUI heroTitle;
	public Image heroFG;
	public Image maskedFG;
	public Image heroBG;
	public PlayMakerFSM myFSM;

	void Awake ()
	{
		instance = this;
	}

	public void Show ()
	{
		GameCanvas.instance.ShowModalBlock ();
		// The block is raised first and the dialog after it, so the dialog ends up drawn above the
		// block.
		ModalBlock.instance.transform.SetAsLastSibling ();
		transform.SetAsLastSibling ();
		GetComponent <PanelHideShow> ().Show ();
		unlockedHero.CheckImages ();

		if (unlockedHero.forceClip == true) {
			heroFG.gameObject.SetActive (false);
			maskedFG.gameObject.SetActive (true);
			maskedFG.sprite = unlockedHero.heroFG;
		} else {
			heroFG.gameObject.SetActive (true);
			maskedFG.gameObject.SetActive (false);
			heroFG.sprite = unlockedHero.heroFG;
		}

		heroBG.sprite = unlockedHero.heroBG;
		heroName.text = unlockedHero.displayName;
		heroTitle.text = unlockedHero.heroTitle;

		// STARS heroes get the campaign sprite text; every other unlock type gets the arena crown
		// text.
		if (unlockedHero.unlockType == HeroData.unlockTypes.STARS) {
			titleText.text = "You have earned enough <sprite=10> to unlock a hero!";
		} else {
			titleText.text = "You have earned enough <sprite=9> to unlock a hero!";
		}
	}

	public void OkButton ()
	{
		ModalBlock.instance.Hide ();
		GetComponent <PanelHideShow> ().Hide ();

		if (myFSM) {
			myFSM.SendRemoteFsmEvent ("DIALOG_CLOSED");
		}
	}
}
