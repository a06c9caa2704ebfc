/*
 * Drives the options panel. Show reads the current audio, screen, quality and toggle settings into
 * the sliders, buttons and labels, and the handlers apply or store changes as the player makes
 * them. Volume and the skull and lightning toggles take effect at once, and the toggles go
 * straight to PlayerPrefs. The quality slider is only applied in CloseMenu, which reloads the
 * level when the level changed and otherwise just hides the panel. Show must run before the
 * resolution and quality handlers, because it fills the resolutions and qualityNames arrays they
 * index with slider values.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class OptionsMenu : MonoBehaviour {
	public Slider SoundVolumeSlider;
	public Slider MusicVolumeSlider;
	public Slider GFXQualitySlider;
	public Slider ResolutionSlider;
	public TMPro.TextMeshProUGUI ResSliderText;
	public TMPro.TextMeshProUGUI graphicsText;
	public GameObject saveButton;
	public ToggleButton fullScreenButton;
	public ToggleButton skullButton;
	public ToggleButton lightningButton;

	public TMPro.TextMeshProUGUI textureQualityText;
	public TMPro.TextMeshProUGUI textureButtonText;

	int initialGFXQuality;
	/// <summary>
	/// Filled in Show from QualitySettings.names and indexed by the quality slider value, so slider
	/// positions 0..Length-1 map one-to-one onto level names.
	/// </summary>
	string[] qualityNames;
	int resolutionCount;
	/// <summary>
	/// Only set in Show on desktop platforms; AdjustResolution and ApplyResolution index it with
	/// the resolution slider value.
	/// </summary>
	Resolution[] resolutions;

	/// <summary>
	/// Latches on the first QuitGame call so further clicks don't start SaveAndQuit again.
	/// </summary>
	bool exitingApplication = false;
	public void Show(){
		
		this.GetComponent<PanelHideShow>().Show();
		// The modal block is moved to the front first and this panel after it, so the panel sits
		// above the block and the block covers everything else.
		GameCanvas.instance.ShowModalBlock();
		ModalBlock.instance.transform.SetAsLastSibling();
		transform.SetAsLastSibling();
		
		saveButton.SetActive(true);
		
		fullScreenButton.SetState(Screen.fullScreen);
			// Mobile and WebGL builds skip the resolution list, leaving the resolution slider and
			// label as they were.
			if(Application.platform != RuntimePlatform.IPhonePlayer 
			   && Application.platform != RuntimePlatform.Android 
			   && Application.platform != RuntimePlatform.WebGLPlayer) {
				resolutions = Screen.resolutions;
				resolutionCount = resolutions.Length;
				// Slider positions are indices into resolutions, e.g. 5 entries give a range of
				// 0..4.
				ResolutionSlider.maxValue = resolutionCount - 1;
				
				Resolution currentRes = Screen.currentResolution;
				// Matches on width and height only, so the first entry of the current size wins
				// even when several refresh rates share it; with no match the slider and label
				// keep their previous values.
				for(int i = 0; i < resolutions.Length; i++){
					MyUtils.Log("getting resolutions...");
					if(currentRes.width == resolutions[i].width 
					   && currentRes.height == resolutions[i].height){
						ResolutionSlider.value = i;
						ResSliderText.text = "Resolution:" + currentRes.width + "x" + currentRes.height;
						break;
					}
				}
			}

		// On the splash scene in the editor or WebGL, the save button is hidden.
		if(SceneManager.GetActiveScene().name == "splash"){
			if(Application.platform ==  RuntimePlatform.OSXEditor	
			   || Application.platform ==  RuntimePlatform.WindowsEditor	
			   || Application.platform == RuntimePlatform.WebGLPlayer){		
				saveButton.SetActive(false);
			}
		}

		// fetch the current volume settings to make the image position 
		// of the corresponding sliders correct.
		MusicVolumeSlider.value = MusicPlayer.instance.musicVolume;
		SoundVolumeSlider.value = AudioListener.volume;

		//GFX STUFF
		qualityNames = QualitySettings.names;
		MyUtils.Log("Getting quality level settings...");
		// Quality levels run from 0 to names.Length-1, and the slider value doubles as the quality
		// index.
		GFXQualitySlider.maxValue = (float)(qualityNames.Length -1);
		GFXQualitySlider.minValue = 0;
		// startingGfxQuality records the level at opening so CloseMenu can tell whether the player
		// changed it.
		GFXQualitySlider.value = startingGfxQuality = QualitySettings.GetQualityLevel();
		graphicsText.text = "Quality Level: <color=white>" + qualityNames[(int)GFXQualitySlider.value] + "</color>";
		MyUtils.Log("Quality setttings length = " + qualityNames.Length);

		if(CameraController.instance){
			CameraController.instance.controlsEnabled = false;
		}
		initialGFXQuality = QualitySettings.GetQualityLevel();

		// The toggle buttons mirror the "disabled" flags directly, so a true state means the
		// effect is off.
		if(global.skullDisabled){
			skullButton.SetState(true);
		} else {
			skullButton.SetState(false);
		}
		if(global.lightningDisabled){
			lightningButton.SetState(true);
		} else {
			lightningButton.SetState(false);
		}

		// assetQuality 0 is shown as low resolution, and the button offers the opposite setting.
		if(global.assetQuality == 0){
			textureQualityText.text = "Textures: <color=white>Low Resolution</color>";
			textureButtonText.text = "switch to high";
		} else {
			textureQualityText.text = "Textures: <color=white>High Resolution</color>";
			textureButtonText.text = "switch to low";
		}
	}
	
	/// <summary>
	/// Holds -1 until Show sets it to the quality level current at opening.
	/// </summary>
	int startingGfxQuality = -1;

	/// <summary>
	/// Turns camera controls back on however the panel gets deactivated, pairing with the
	/// switch-off in Show.
	/// </summary>
	void OnDisable(){
		if(CameraController.instance){
			CameraController.instance.controlsEnabled = true;
		}
	}
	
	public void CloseMenu(){
		
		// save the audio settings.
		PlayerPrefs.SetFloat("MusicVolume", MusicVolumeSlider.value);
		PlayerPrefs.SetFloat("SoundVolume", SoundVolumeSlider.value);

		// Comparing against the opening level avoids a level reload when only audio changed. For
		// example, opened at level 2 and moved to 4, level 4 is applied and stored under its name.
		if(GFXQualitySlider.value != startingGfxQuality){			
			int newQuality = (int)GFXQualitySlider.value;
			MyUtils.Log("Setting quality to " + newQuality);
			QualitySettings.SetQualityLevel(newQuality);

			// The level name and an override flag are stored and saved at once, ahead of the level
			// reload.
			PlayerPrefs.SetString("GFXQuality", qualityNames[newQuality]);
			PlayerPrefs.SetInt("qualityOverride", 1);
			PlayerPrefs.Save();
			// The automatic quality adjuster is destroyed so it cannot replace the level the
			// player chose.
			if(QualityAutomater.instance){
				Destroy(QualityAutomater.instance.gameObject);
			}

			LevelManager.instance.ReloadLevel();
		} else {
			gameObject.GetComponent<PanelHideShow>().Hide();
			ModalBlock.instance.Hide();
		}
	}
	
	public void QuitGame(){
		if(!exitingApplication){
			exitingApplication = true;
			// The save button is disabled while SaveAndQuit is running.
			ServerManager.instance.SaveAndQuit();
			saveButton.GetComponent<SimpleButton>().Disable();
		}
	}
	
	public void ToggleMusic(){
		MusicPlayer.instance.ToggleMusic();
		// Finds the button by child name on each call; its label follows musicOff as it stands
		// after the toggle.
		Transform musicButton = transform.Find("MusicButton");
		TMPro.TextMeshProUGUI buttonText = musicButton.GetComponentInChildren<TMPro.TextMeshProUGUI>();
		if(MusicPlayer.instance.musicOff){
			buttonText.text = "Music: OFF";
		} else {
			buttonText.text = "Music: ON";
		}
	}
	
	public void AdjustSoundVolume(){
		// update the volume to the current value of the slider.
		float sliderValue = SoundVolumeSlider.value;
		// Applies live to the global listener volume, which is written to PlayerPrefs only in
		// CloseMenu.
		AudioListener.volume = sliderValue;
	}
	
	public void AdjustMusicVolume(){
		float sliderValue = MusicVolumeSlider.value;
		// Applies live to the music player, which is written to PlayerPrefs only in CloseMenu.
		MusicPlayer.instance.musicVolume = sliderValue;
	}

	public void AdjustGFXQuality(){
		// Only updates the label; the quality level itself changes in CloseMenu.
		int newGfxQuality = (int)GFXQualitySlider.value;		
		graphicsText.text = "Quality Level: <color=white>" + qualityNames[newGfxQuality] + "</color>";
	}

	public void ShowDevMenu(){
		// CloseMenu runs first and may reload the level if quality changed; the dev options popup
		// opens after it.
		CloseMenu();
		NotifyPopup.instance.ShowDevOptions();
	}

	public void ShowForums(){
		MyUtils.OpenURL("http://www.kongregate.com/forums/32949-storm-wars");
	}
	
	public void ShowInvite(){
		// Game modes other than these two do nothing.
		if(global.gameMode == global.gameModes.KONGREGATE){
			Kongregate.ShowInviteBox();
		} else if(global.gameMode == global.gameModes.FACEBOOK){
			FacebookManager.instance.ShowInviteDialog();
		}
	}
	
	public void ShowSupport(){
		if(global.gameMode == global.gameModes.FACEBOOK){
			MyUtils.OpenURL("https://facebook.game-support.example/support");
		} else {
			MyUtils.OpenURL("http://www.game-support.example/#support");
		}
		
	}

	public void ToggleFullScreen(){
		// Flips the mode directly; fullScreenButton's state is only synced from Screen.fullScreen
		// in Show.
		Screen.fullScreen = !Screen.fullScreen;
	}

	public void AdjustResolution(){
		// As in Show, WebGL is excluded here. There the resolutions array stays unset.
		if(Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.WebGLPlayer){
			int currentValue = (int)ResolutionSlider.value;
			// Only previews the size under the slider; ApplyResolution performs the actual switch.
			ResSliderText.text = "Resolution:" + resolutions[currentValue].width + "x" + resolutions[currentValue].height;
		}
	}
	
	public void ApplyResolution(){
		if(Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.WebGLPlayer){
			int currentValue = (int)ResolutionSlider.value;
			// Keeps the current fullscreen mode while changing the size.
			Screen.SetResolution(resolutions[currentValue].width, resolutions[currentValue].height, Screen.fullScreen);
		}
	}
	
	public void ToggleSkull() {
		// The flipped flag is stored as 1 or 0 in PlayerPrefs right away.
		global.skullDisabled = !global.skullDisabled;
		if(global.skullDisabled){
			PlayerPrefs.SetInt("skullDisabled", 1);
		} else {
			PlayerPrefs.SetInt("skullDisabled", 0);
		}
	}
	
	public void ToggleLightning() {
		global.lightningDisabled = !global.lightningDisabled;
		if(global.lightningDisabled){
			PlayerPrefs.SetInt("lightningDisabled", 1);
		} else {
			PlayerPrefs.SetInt("lightningDisabled", 0);
		}
	}

	public void ToggleTextureQuality() {
		if(global.assetQuality == 0){
			// Passes this object and the DownloadTexturesYes name to the confirmation popup.
			NotifyPopup.instance.ShowConfirmation("Download Textures?", "Download high-quality textures now?", gameObject, "DownloadTexturesYes");
		} else {
			NotifyPopup.instance.ShowConfirmation("Download Textures?", "Download high-performance textures now?", gameObject, "DownloadTexturesYes");
		}
	}

	public void DownloadTexturesYes(){
		// Stores the opposite of the current asset quality in PlayerPrefs; global.assetQuality is
		// not changed here.
		if(global.assetQuality == 0){
			PlayerPrefs.SetInt("TexQuality", 1);
		} else {
			PlayerPrefs.SetInt("TexQuality", 0);
		}
		// Mobile modes only ask for a restart. Other modes unload unused assets, force a bundle
		// reload, save immediately and then send the player to the splash scene through a forced
		// navigation popup.
		if(global.gameMode == global.gameModes.ANDROID || global.gameMode == global.gameModes.IOS){
			NotifyPopup.instance.Show("Please close and restart the game to update the textures.");
		} else {
			Resources.UnloadUnusedAssets();
			BundleLoader.instance.ForceReload();
			PlayerSaveManager.instance.SaveImmediately(false);
			NotifyPopup.instance.ShowForceNavigate("Refresh Now", "Please refresh your browser to reload the game now.", "splash");
		}
	}

	public void ShowGameCredits(){
		CloseMenu();
		NotifyPopup.instance.ShowGameCredits();
	}

	public void ShowLinkAccounts(){
		CloseMenu();
		NotifyPopup.instance.ShowLinkAccount();
	}
}
