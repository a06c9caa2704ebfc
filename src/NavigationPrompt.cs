/*
 * Modal confirmation prompt: enabling it raises the blocker, places the prompt on top and freezes
 * camera controls. Yes and No both restore the controls. Yes then moves the game to a destination
 * chosen by the navigateTo key.
 */
using UnityEngine;

public class NavigationPrompt : MonoBehaviour
{
	public string message;
	public string header;
	public string navigateTo;
	public TMPro.TextMeshProUGUI messageText;
	public TMPro.TextMeshProUGUI headerText;
	public ShopGuider shopGuiderPrefab;

	void Start ()
	{
		OnEnable ();
	}

	void OnEnable ()
	{
		if (GameCanvas.instance) {
			GameCanvas.instance.ShowModalBlock ();
			// The blocker goes to the front first, then this prompt, so the prompt sits above the
			// blocker.
			ModalBlock.instance.transform.SetAsLastSibling ();
		}
		transform.SetAsLastSibling ();
		Configure ();
		if (CameraController.instance) {
			CameraController.instance.controlsEnabled = false;
		}
	}

	public void Configure ()
	{
		messageText.text = message;
		headerText.text = header;
	}

	public void YesButton ()
	{
		if (CameraController.instance) {
			CameraController.instance.controlsEnabled = true;
		}
		GameCanvas.instance.HideModalBlock ();
		// Resets the time scale to normal before any scene change.
		Time.timeScale = 1f;
		ShopGuider guider;
		switch (navigateTo) {
		case "getGems":
			if (StoreSceneManager.instance) {
				StoreSceneManager.instance.SelectGems ();
				GetComponent<PanelHideShow> ().HideAll ();
			} else {
				LevelManager.instance.LoadLevelFade ("shop");
			}
			break;
		case "downloadClient":
			GetComponent<PanelHideShow> ().HideAll ();
			Application.OpenURL ("http://game-downloads.example/stormwars/download/");
			break;
		case "buyPack":
			// The guider is created before the shop loads, carrying the mode the shop should open
			// in.
			guider = Instantiate (shopGuiderPrefab);
			guider.shopMode = ShopGuider.shopModes.CARDS;
			LevelManager.instance.LoadLevelFade ("shop");
			break;
			case "buykong":
			case "buyKong":
			LevelManager.instance.LoadLevelFade ("shop");
			break;
		case "shop":
			guider = Instantiate (shopGuiderPrefab);
			guider.shopMode = ShopGuider.shopModes.GEMS;
			LevelManager.instance.LoadLevelFade ("shop");
			break;
		case "saveAndQuit":
			ServerManager.instance.LogoutThenQuit ();
			LevelManager.instance.LoadLevelFade ("splash");
			break;
		case "updateAndroid":
			Application.OpenURL ("market://details?id=com.alviza.stormwars");
			break;
		// Any key not listed here is treated as a scene name.
		default:
			LevelManager.instance.LoadLevelFade (navigateTo);
			break;
		}
	}

	public void NoButton ()
	{
		if (CameraController.instance) {
			CameraController.instance.controlsEnabled = true;
		}
		ModalBlock.instance.Hide ();
		GetComponent<PanelHideShow> ().Hide ();
	}
}
