/*
 * A canvas hub reached through its static instance. It opens card and hero detail dialogs through
 * NotifyPopup, shows and hides the modal block, compares the running version with a required
 * minimum, and spawns delayed bubble texts.
 */
using System.Collections;
using UnityEngine;

public class GameCanvas : MonoBehaviour {

	public static GameCanvas instance;

	public ModalBlock modalBlock;

	public GameCanvas () {}

	void Awake () {
		instance = this;
		// The block is activated briefly so SetInstance can run on it, then hidden again until
		// ShowModalBlock.
		if (modalBlock) {
			modalBlock.gameObject.SetActive(true);
			modalBlock.SetInstance();
			modalBlock.gameObject.SetActive(false);
		}
	}

	public void ShowCardDetailDialog (CardData whichCard) {
		if (whichCard) {

			MyUtils.Log("Showing card detail dialog for " + whichCard, false);

			// Does nothing while a detail dialog is already open or the collection is being
			// dragged; otherwise it pauses game speed before showing.
			if (CardDetailDialog.instance && CardDetailDialog.instance.isActiveAndEnabled)
				return;

			if (CollectionViewer.instance && CollectionViewer.instance.isDragging)
				return;


			if (SpeedControl.instance) {
				SpeedControl.instance.Pause();
			}
				
			NotifyPopup.instance.ShowCardDetail(whichCard);
		}
		else {
			MyUtils.LogWarning("trying to show card detail but which card is null", false);
		}
	}

	public void ShowHeroDetailDialog (HeroData whichHero, int heroLevelOverride) {

		if (whichHero) {
			if (HeroDetail.instance && HeroDetail.instance.gameObject.activeInHierarchy)
				return;

			if (CollectionViewer.instance && CollectionViewer.instance.isDragging)
				return;

			if (SpeedControl.instance) {
				SpeedControl.instance.Pause();
			}

			NotifyPopup.instance.ShowHeroDetail(whichHero, heroLevelOverride);
		}
	}

	public void ShowModalBlock () {
		modalBlock.gameObject.SetActive(true);
		modalBlock.Show(false);
	}

	public void HideModalBlock () {
		modalBlock.Hide();
	}

	public void CheckCorrectVersion (string minVersion) {

		// Versions compare as floats, and an unparsable string leaves 0. For example, running 2.3
		// against a minimum of 2.4 saves immediately, ends the battle and shows the prompt for the
		// current game mode.
		float gameVersion;
		float.TryParse(global.gameVersion, out gameVersion);

		float minVer;
		float.TryParse(minVersion, out minVer);

		if (gameVersion < minVer) {
			PlayerSaveManager.instance.SaveImmediately(false);
			ServerManager.instance.BattleEnd();

			switch(global.gameMode) {
			case global.gameModes.KONGREGATE:
			case global.gameModes.WEB:
			case global.gameModes.WEBTEST:
				NotifyPopup.instance.ShowNeedRefresh();
				break;

			case global.gameModes.ANDROID:
				NotifyPopup.instance.ShowForceNavigate("Update Required", "Storm Wars has an important update. Press ok to visit the Google Play store to download the latest version.", "updateAndroid");
				break;

			case global.gameModes.APP:
				NotifyPopup.instance.ShowNeedDownload();
				break;
			}

		}
	}

	public static void BubbleText (string text, Vector3 position, float delay) {
		// Needs instance to be set, since the delay coroutine runs on it.
		instance.StartCoroutine(BubbleDelay(text, position, delay));
	}

	static IEnumerator BubbleDelay (string text, Vector3 position, float delay) {
		yield return new WaitForSeconds(delay);
		var bubble = Factory.MakeObject("BubbleText", null, true);
		bubble.transform.SetParent(Factory.instance.canvasEffects, false);
		bubble.transform.position = position;
		bubble.GetComponent<BubbleNew>().text.text = text;
	}

}
