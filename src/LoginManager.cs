/*
 * Drives the login screen from a typed or external sign-in through to the first scene. A sign-in
 * hands its fields to loginMenu, and results come back through the public callbacks. Success saves
 * remembered credentials and requests a user session, a "Not found" user load creates an account,
 * and a user without a display name is asked for an alias before assets load. After loading,
 * newUser chooses between the create-general panel and fetching player data, and any failure
 * re-enables the login panel and fades it back in.
 */
using UnityEngine;
using CodeStage.AntiCheat;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using System.Text.RegularExpressions;

public class LoginManager : MonoBehaviour {
	
	public static LoginManager instance;
	public CanvasGroup loginPanel;
	public TMPro.TextMeshProUGUI loginMessage;
	public InputField nameField;
	public InputField passField;
	public bool showRememberPassword = true;
	public ToggleButton rememberPassButton;
	public PanelHideShow registerDialog;
	public PanelHideShow makeGeneral;
	public PanelHideShow enterAlias;
	public PanelHideShow lostPasswordDialog;
	public GameObject lostPasswordButton;
	/// <summary>
	/// Set by guest play and by a newly created account; AssetsLoaded reads it to show the
	/// create-general panel instead of fetching player data.
	/// </summary>
	bool newUser;
	public GameObject modalBlock;
	
	public PersistLoadingPanel loadingPanel;

	/// <summary>
	/// Name and password of the latest sign-in attempt; LoginSucceeded saves them and StartGame
	/// copies the name to the player.
	/// </summary>
	public string playerName, playerPass;

	void Awake () {
		instance = this;
		lostPasswordButton.SetActive(false);

		if (showRememberPassword) {
			// A stored "1" turns the remember toggle on and any other stored value turns it off;
			// with no key the toggle keeps its own starting state.
			if (PlayerPrefs.HasKey("Remember_Pass")) {
				string remember = PlayerPrefs.GetString("Remember_Pass");
				if (remember == "1") {
					rememberPassButton.startingState = true;
				} else {
					rememberPassButton.startingState = false;
				}
			}
			// Both saved values must be non-empty. After a sign-in with remember off, which
			// deletes the saved password, the name field is not filled either; the password is
			// filled only with the toggle on.
			if (PlayerPrefs.GetString("SAVED_username", string.Empty) != string.Empty && PlayerPrefs.GetString("SAVED_password", string.Empty) != string.Empty) {
				nameField.text = PlayerPrefs.GetString("SAVED_username", string.Empty);
				if (rememberPassButton.startingState) {
					passField.text = PlayerPrefs.GetString("SAVED_password", string.Empty);
				}
			}
		} else {
			rememberPassButton.gameObject.SetActive(false);
		}
	}

	void Start () {
		Player.instance.name = "Player";
		Player.instance.displayName = "Player";
	}

	public void LoginButtonClicked() {
		bool ok = true;
		//just remove anything that isn't alphanumeric
		string newTxt = nameField.text.Trim();
		// The pattern keeps letters, digits, underscore and period, so " Ann.b-1 " becomes
		// "Ann.b1", and the cleaned text is written back to the field.
		Regex rgx = new Regex("[^a-zA-Z0-9_.]");
		newTxt = rgx.Replace(newTxt, "");
		nameField.text = newTxt;

        // Only the first missing field is reported, name before password.
        if (nameField.text == string.Empty) {
			ok = false;
			loginMessage.transform.parent.gameObject.SetActive(true);
            loginMessage.text = "<color=red>Please enter your username.</color>";
        } else if (passField.text == string.Empty) {
			ok = false;
			loginMessage.transform.parent.gameObject.SetActive(true);
            loginMessage.text = "<color=red>Please enter your password";
        }

		if (ok) {
			playerName = nameField.text;
			playerPass = passField.text;
			loginMenu.instance.formNick = nameField.text;
			loginMenu.instance.formPassword = passField.text;
			loginMenu.instance.StartLogin();
			loginPanel.interactable = false;
			// DOComplete ends any fade still running, such as the fade back in after a failed
			// login, so the new fade out starts cleanly.
			loginPanel.DOComplete();
			loginPanel.DOFade(0f, 0.5f);
		}
	}

	public void RegisterButtonClicked() {
		modalBlock.gameObject.SetActive (true);
		modalBlock.GetComponent<ModalBlock>().Show(false);
		registerDialog.gameObject.SetActive(true);
		registerDialog.Show ();
		registerDialog.transform.SetAsLastSibling();
	}
	
	public void GuestButtonClicked() {
		newUser=true;
		StartAssetLoad();
	}
	
	public void AuthenticateRegistration(string userName, string password, string email) {
		loginMenu.instance.formNickREG = userName;
		loginMenu.instance.formPasswordREG = password;
		loginMenu.instance.formConfirmPasswordREG = password;
		loginMenu.instance.formEmailREG = email;
		loginMenu.instance.formConfirmEmailREG = email;
		loginMenu.instance.StartRegistration();
		// The registration values are copied into the login fields so that an auto-login
		// afterwards sends them.
		nameField.text = userName;
		passField.text = password;
	}
	
	public void RegistrationSuccess(bool autoLogin) {
		MyUtils.Log ("Registration succeeded");
		RegistrationDialog.instance.RegistrationComplete();
		loginMessage.transform.parent.gameObject.SetActive(true);
		loginMessage.text = "Registration complete. Please check your email to activate your account.";

		// Auto-login goes through the normal button path and reads the fields
		// AuthenticateRegistration filled.
		if (autoLogin) {
			LoginButtonClicked();
        }
	}
	
	public void RegistrationFailed(string message) {
		MyUtils.Log ("Registration failed - message = " + message);
		RegistrationDialog.instance.RegistrationFailed(message);
	}
	
	public void LoginSucceeded() {
		MyUtils.Log ("Login succeeded");
		if (showRememberPassword) {
			PlayerPrefs.SetString("SAVED_username", playerName);
			// The password is kept only with the toggle on and deleted otherwise; Remember_Pass
			// records the toggle as "1" or "0" for the next Awake.
			if (rememberPassButton.currentState) {
				PlayerPrefs.SetString("SAVED_password", playerPass);
			} else {
				PlayerPrefs.DeleteKey("SAVED_password");
			}
			if (rememberPassButton.currentState) {
				PlayerPrefs.SetString("Remember_Pass", "1");
			} else {
				PlayerPrefs.SetString("Remember_Pass", "0");
			}
			PlayerPrefs.Save();
		}
		ServerManager.instance.player_name = playerName;
		ServerManager.instance.GetUserSession();
    }
	
	public void LoginFailed(string message) {
		MyUtils.Log ("login failed - message =" + message);
		loginMessage.transform.parent.gameObject.SetActive(true);
		loginMessage.text = "<color=red>" + message + "</color>";
		
		loginPanel.interactable = true;
		loginPanel.DOComplete();
		loginPanel.DOFade(1f, 0.4f);
		lostPasswordButton.SetActive(true);
		SplashSceneManager.instance.LoginFailed(message);
	}
	
	public void UserLoadFailed(string errorMsg) {
        MyUtils.Log ("User load failed called, error message = " + errorMsg);

		// Only this exact message starts a new account on the server. Any other message is shown
		// with surrounding double quotes trimmed, so "\"Timeout\"" reads Timeout.
		if (errorMsg == "Not found") {
			ServerManager.instance.NewUser(playerName);
		} else {
			loginMessage.transform.parent.gameObject.SetActive (true);
			loginMessage.text = "<color=red>Error: " + errorMsg.Trim(new char[]{'"'});		
			loginPanel.interactable = true;
			loginPanel.DOComplete();
			loginPanel.DOFade(1f, 0.4f);
			lostPasswordButton.SetActive(true);
		}
	}
	
	public void RetrievedPlayerData() {
		// An account with no cards, gold or gems goes to the create-general panel instead of home.
		if (Player.instance.collection.cardCount == 0 && Player.instance.gold == 0 && Player.instance.gems == 0) {
			MyUtils.LogWarning ("Account was loaded with no inventory");
			GameCanvas.instance.ShowModalBlock();
			ModalBlock.instance.transform.SetAsLastSibling();
			makeGeneral.gameObject.SetActive(true);
			makeGeneral.transform.SetAsLastSibling();
			makeGeneral.Show ();
		} else {
			StartGame();
		}
	}
	
	public void RetrievePlayerDataFailed(string error) {
		// The last two strings match method names on this object for the popup's buttons, so
		// renaming NewGameYes or NewGameNo means changing these strings too.
		NotifyPopup.instance.ShowConfirmation("Player load failed", "Unable to retrieve player data: " + error + "\nDo you wish to start a new game?" , gameObject, "NewGameYes","NewGameNo");
	}
	
	public void NewGameYes() {
		// Confirming reruns RetrievedPlayerData, which starts the game or, for an empty account,
		// opens the create-general panel.
		NotifyPopup.instance.ShowConfirmation("New Game?", "Warning: this will overwrite any previous progress. Continue?" , gameObject, "RetrievedPlayerData","NewGameNo");
	}
	
	public void NewGameNo() {
		NotifyPopup.instance.ShowConfirmation("Need help", "Would you like to contact customer support?" , gameObject, "CSYes","CSNo");
	}
	
	/// <summary>
	/// Both support answers end by fading back to the splash scene; yes first opens support.
	/// </summary>
	public void CSYes() {
		LogManager.instance.CSRequest();
		LevelManager.instance.LoadLevelFade ("splash");
	}
	
	public void CSNo() {
		LevelManager.instance.LoadLevelFade ("splash");
	}
	
	public void StartGame() {
		MyUtils.Log ("Game starting... player name is " + playerName + "alias = " + Player.instance.displayName);;
		// For external sign-ins playerName holds the account id, so the player record gets that id
		// while displayName keeps the shown alias.
		Player.instance.playerName = playerName;
        
		if (Kongregate.isConnected) {
			MetricsManager.instance.RefreshKongStats ();
		}
		LevelManager.instance.LoadLevelFade("home");
	}
	
	public void UserLoadSucceeded() {
		MyUtils.Log ("User load succeeded");
		// An empty display name opens the alias dialog above the modal block; SetPlayerAlias then
		// sets the name and starts the asset load.
		if (Player.instance.displayName == string.Empty) {
			enterAlias.gameObject.SetActive(true);
			enterAlias.GetComponent<PanelHideShow>().Show();
			modalBlock.SetActive(true);
			ModalBlock.instance.Show(false);
			modalBlock.transform.SetAsLastSibling();
			enterAlias.transform.SetAsLastSibling();
		} else {
			StartAssetLoad();
		}
	}
	
	/// <summary>
	/// Shows the persistent loading panel and starts loading; AssetsLoaded hides this panel again.
	/// </summary>
	void StartAssetLoad() {
		loadingPanel.gameObject.SetActive(true);
		loadingPanel.Show();
		Persistent.instance.StartLoading();
	}
	
	public void AssetsLoaded() {
		MyUtils.Log ("Asset load complete");
		loadingPanel.GetComponent<PanelHideShow>().Hide();
		ModalBlock.instance.Hide();
		// A new account skips the data fetch and goes straight to the create-general panel.
		if (newUser) {
			makeGeneral.gameObject.SetActive(true);
			makeGeneral.Show ();
			GameCanvas.instance.ShowModalBlock();
			modalBlock.transform.SetAsLastSibling();
			makeGeneral.transform.SetAsLastSibling();
		} else {
			
			ServerManager.instance.RetrievePlayerData();
		}
	}
	
	public void NewUserFailed(string errorMsg) {
		MyUtils.Log ("New user failed - errormsg = " + errorMsg);
		loginMessage.transform.parent.gameObject.SetActive (true);
		loginMessage.text = "<color=red>Error: " + errorMsg.Trim(new char[]{'"'});	
		loginPanel.interactable = true;
		loginPanel.DOComplete();
		loginPanel.DOFade(1f, 0.4f);
	}

	public void NewUserSucceeded() {
		MyUtils.Log ("New user succeeded");
		newUser = true;
		StartAssetLoad();
	}
	
	public void SetLoginMessage(string text) {
		loginMessage.text = text;
	}

	/// <summary>
	/// A changed password replaces the password field and hides the lost-password button again.
	/// </summary>
	public void PasswordChanged(string password) {
		passField.text = password;
		lostPasswordButton.SetActive(false);
	}

	public void LostPasswordButton() {
		modalBlock.SetActive(true);
		lostPasswordDialog.gameObject.SetActive(true);
		lostPasswordDialog.GetComponent<PanelHideShow>().Show ();
		lostPasswordDialog.transform.SetAsLastSibling();
	}
	
	public void PlayerBanned() {
		NotifyPopup.instance.Show ("This account has been disabled by the administrators. Please contact <color=white>accounts@game.example</color> for assistance.", null, null);
	}
	
	public void ClientUpgradeNeeded () {
		// WebGL builds are told to reload the page; other platforms get a popup offering a
		// download.
		if (Application.platform == RuntimePlatform.WebGLPlayer) {
			NotifyPopup.instance.Show ("Storm Wars has been updated. Please clear your cache and reload this page.", null, null);
		} else {
			NotifyPopup.instance.ShowNavigate("Update needed!", "<color=white>Stormwars needs to be updated.</color> Download the latest version now?", "downloadClient");
		}
	}
	
	// Kongregate interface
	public void KongregateLogin (string userID, string userName) {
		MyUtils.Log ("Login Manager - Kong Login called, userID = " + userID + " name = " + userName);
		
		//we need to set the display name here so that it gets loaded properly when we attempt to load the asset bundle
		//for the first time, this will happen if this is the first launch ever which can happen from a Kong invitiaion
		Player.instance.displayName = userName;
		MyUtils.Log ("Set display name to " + userName);
		
		// The external account id becomes the sign-in name and the password is empty. If remember
		// is on, LoginSucceeded saves that empty password, and Awake then skips it when restoring.
		playerName = userID;
		playerPass = string.Empty;
		
		//call the existing login menu
		loginMenu.instance.formNick = userID;
		loginMenu.instance.formAlias = userName;
		loginMenu.instance.formPassword = string.Empty;
		loginMenu.instance.StartKongLogin();
		loginPanel.interactable = false;
		loginPanel.DOFade(0f, 0.5f);
		
	}
	
	public void AutoWebLogin (string userID, string userName) {
		MyUtils.Log ("Login Manager - Auto Web Login called, userID = " + userID + " name = " + userName);
		
		//we need to set the display name here so that it gets loaded properly when we attempt to load the asset bundle
		Player.instance.displayName = userName;
		MyUtils.Log ("Set display name to " + userName);
		
		// Same hand-off as the external login above, but through the automatic web login start.
		playerName = userID;
		playerPass = string.Empty;
		
		//call the existing login menu
		loginMenu.instance.formNick = userID;
		loginMenu.instance.formAlias = userName;
		loginMenu.instance.formPassword = string.Empty;
		loginMenu.instance.StartAutoLogin();
		loginPanel.interactable = false;
		loginPanel.DOFade(0f, 0.5f);
	}
	
	public void FacebookLogin (string userID) {
		MyUtils.Log ("Login Manager - Facebook Login called, userID = " + userID);
		// Only the id is passed here; the display name is left unchanged.
		playerName = userID;
		playerPass = string.Empty;
		
		//call the existing login menu
		loginMenu.instance.formNick = userID;
		loginMenu.instance.formPassword = "";
		loginMenu.instance.StartFacebookLogin();
		loginPanel.interactable = false;
		loginPanel.DOFade(0f, 0.5f);
		
	}
	public void AndroidLogin (string userID, string userName) {
		MyUtils.Log ("Login Manager - Android login called, user ID = " + userID + " player name = " + userName);
		// The userName argument is only logged; the account id is the sign-in name.
		playerName = userID;
		playerPass = string.Empty;
		loginMenu.instance.formNick = userID;
		loginMenu.instance.formPassword = "";
		loginMenu.instance.StartAndroidLogin();
		loginPanel.interactable = false;
		loginPanel.DOFade(0f, 0.5f);
	}
	
	/// <summary>
	/// Only received on login to a battle client if the player had disconnected from a previous game
	/// </summary>
	/// <param name="battle_state">Battle state.</param>
	public void FailedBattle(JSONObject battle_state) {
		MyUtils.Log ("Failed battle notice retrieved");
		// battleType is cast straight to GamePlayer.gameModes, so its number must match that
		// enum's order.
		int idx = (int)battle_state.GetField("battleType").i;
        GamePlayer.gameModes battleMode = (GamePlayer.gameModes)idx;

		//get the disconnect penalty, which can sometimes be unknown
		if (battle_state.HasField("lossElo")) { 
			@global.disconnectEloPenalty = (int)battle_state.GetField("lossElo").i;
		} else {
			//we dont' know, so use the default for normal mission
			@global.disconnectEloPenalty = -50;
		}
		MyUtils.Log ("battle mode = " + battleMode);
		// Only arena and tourney battles raise a dialog flag; other modes set just the penalty.
		if (battleMode == GamePlayer.gameModes.ARENA) {
			@global.showDisconnectArenaDialog = true;
		} else if (battleMode == GamePlayer.gameModes.TOURNEY) {
			@global.showDisconnectTourneyDialog = true;
		}
	}
	
	public void SetPlayerAlias(string newAlias) {
		MyUtils.Log ("Set Player Alias called - setting player alias to " + newAlias);
		Player.instance.displayName = newAlias;
		// Resumes the flow that UserLoadSucceeded paused for a missing alias.
		StartAssetLoad();
	}
}
