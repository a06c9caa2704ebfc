/*
 * Drives the startup screen. Start loads saved flags and the sound setting, picks a game mode from
 * the platform (and, on WebGL, from the page URL), and starts three delayed coroutines that reveal
 * scene objects, particles and the asset loader. The loader shows the bundle UI at once if a
 * texture quality was saved; otherwise the quality popup's buttons save a choice first. When
 * bundle loading ends, BundleLoadFinished sends each mode down its own login path. Several of
 * these paths poll with coroutines that restart themselves until a condition holds. State is
 * shared through the static @global fields and the private flags below.
 */
using UnityEngine;
using System;
using System.Collections;
using DG.Tweening;
using TMPro;
using System.Runtime.InteropServices;

public class SplashSceneManager : MonoBehaviour {

	/// <summary>
	/// Assigned in Awake, so a later SplashSceneManager that wakes would overwrite it.
	/// </summary>
	public static SplashSceneManager instance;
	/// <summary>
	/// Seconds before EnableStuff activates objectsToEnable; forced to 0 in debug builds.
	/// </summary>
	public float initialDelay;
    public GameObject[] objectsToEnable;
    public GameObject[] particleObjects;
    public float particleDelay;
    public AnimateExposure exposureAnim;
    public GameObject KongregateRegisterDialog;
    public GameObject LoginPanel;
	public bool showKongDebug = true;
    public GameObject KongregatePlayButton;
    public GameObject FacebookPlayButton;
    public GameObject AndroidPlayButton;
    public PanelHideShow GraphicsQualityPopup;
    public BundleLoadingUI bundleUI;
    public ToggleButton soundToggle;
    public TextMeshProUGUI soundToggleText;
    public GameObject googlePlayDialog;
    public TextMeshProUGUI KongDebug;
    public TextMeshProUGUI KongDebug2;
    public TextMeshProUGUI ErrorMessage;
    public SimpleButton loginButton;
    public GameObject devNote;
    /// <summary>
    /// Seconds before EnableLoader runs; default 3, forced to 0 in debug builds.
    /// </summary>
    public float loaderDelay = 3f;
    /// <summary>
    /// Interval between CheckIsGuest polls while a Kongregate guest is waiting to register.
    /// </summary>
    public float checkGuestTime = 1f;

    /// <summary>
    /// Set only by BundleLoadFinished; GooglePlayTest will not start Android login until it is
    /// true.
    /// </summary>
    private bool assetsDownloaded;
    /// <summary>
    /// Set by StartAndroidLogin and cleared by LoginFailed in Android mode, so GooglePlayTest and
    /// ShowGPLogin do not start a second Android login.
    /// </summary>
    private bool androidLoginStarted = false;
    /// <summary>
    /// Counts GooglePlayTest retries from both its connected and disconnected branches and is never
    /// reset, so earlier retries count toward the limit that shows the Google Play dialog.
    /// </summary>
    private int gpTryCount = 0;

    /// <summary>
    /// Resolved from a plugin linked into the build ("__Internal"); it is reached only through
    /// CheckWebURL, which Start calls only on WebGL.
    /// </summary>
    [DllImport("__Internal")]
    static extern string CheckURL();

    void Awake()
    {
        instance = this;
    }
	// Use this for initialization
	void Start () {
        LoginPanel.SetActive(false);
        MyUtils.Log("Splash scene starting - platform = " + Application.platform);
       
       // Debug builds skip all splash delays so the loader appears at once; release builds turn
       // off the global showServerResponses flag.
       if(Debug.isDebugBuild)
        {
            initialDelay = 0f;
            loaderDelay = 0f;
            particleDelay = 0f;
        }
        else
        {
            @global.showServerResponses = false;
        }
        // The three coroutines run side by side, each waiting its own delay. Each one first yields
        // a WaitForSeconds, even a zero one, so it resumes only after Start returns and
        // @global.gameMode is set.
        StartCoroutine(EnableStuff());
        StartCoroutine(EnableParticles());
        StartCoroutine(EnableLoader());

        // A saved value of 1 means disabled, and any other saved value means enabled. If the key
        // is missing, the current @global value is kept.
        if(PlayerPrefs.HasKey("skullDisabled"))
        {
            int skullFlag = PlayerPrefs.GetInt("skullDisabled");
            if(skullFlag == 1)
            {
                @global.skullDisabled = true;
            }
            else
            {
                @global.skullDisabled = false;
            }
        }

        if (PlayerPrefs.HasKey("lightningDisabled"))
        {
            int lightningFlag = PlayerPrefs.GetInt("lightningDisabled");
            if (lightningFlag == 1)
            {
                @global.lightningDisabled = true;
            }
            else
            {
                @global.lightningDisabled = false;
            }
            MyUtils.Log("lightning disabled = " + @global.lightningDisabled);
        }

        // The URL checks run in order: facebook, then kongregate, then test, with Web as the
        // fallback. A URL that contains both "facebook" and "kongregate" therefore selects
        // FACEBOOK. string.Contains is case-sensitive, so "Kongregate" with a capital K falls
        // through to WEB.
        if (Application.platform == RuntimePlatform.WebGLPlayer)
        {
            string URL = CheckWebURL();
            MyUtils.Log("URL = " + URL);
            if (URL.Contains("facebook"))
            {
                @global.gameMode = @global.gameModes.FACEBOOK;
                MyUtils.Log("Login mode = facebook");

                LoginPanel.SetActive(false);
            } else
            {
                if (URL.Contains("kongregate"))
                {
                    MyUtils.Log("login mode = Kongregate");

                    @global.gameMode = @global.gameModes.KONGREGATE;
                    LoginPanel.SetActive(false);
                    // Polling starts with no delay and repeats every second until Kongregate
                    // reports a connected, non-zero user.
                    StartCoroutine(KongregateTest(0f));

                }
                else if (URL.Contains("test"))
                {
                    MyUtils.Log("login mode = web test");
                    @global.gameMode = @global.gameModes.WEBTEST;
                }
				else
				{
                    MyUtils.Log("login mode = Web");
					@global.gameMode = @global.gameModes.WEB;
				}
			}

		} else if(Application.platform == RuntimePlatform.Android)
        {
            MyUtils.Log("login mode = Android");
            @global.gameMode = @global.gameModes.ANDROID;
        }
        else
        {
            MyUtils.Log("login mode = App");
            @global.gameMode = @global.gameModes.APP;
        }
       
        // Only 0 mutes the audio. Any other saved value just marks the toggle as on and leaves
        // AudioListener.volume unchanged. With no saved key, only the label is set.
        if (PlayerPrefs.HasKey("sound_toggle"))
        {
            int snd = PlayerPrefs.GetInt("sound_toggle");
            if (snd == 0)
            {
                soundToggle.SetState(false);
                AudioListener.volume = 0;
                soundToggleText.text = "Sound is <color=red>off</color>";
            } else
            {
                soundToggle.SetState(true);
                soundToggleText.text = "Sound is <color=green>on</color>";
            }
        }
        else
        {
            soundToggleText.text = "Sound is <color=green>on</color>";
        }
    }

    public IEnumerator EnableStuff()
    {
        yield return new WaitForSeconds(initialDelay);
        for (int i = 0; i < objectsToEnable.Length; i++)
        {
            objectsToEnable[i].SetActive(true);
        }

        // With lightning disabled, the AnimateExposure component is destroyed instead of enabled.
        // The Unity null check also skips this step if none was assigned.
        if (exposureAnim) {
            if (@global.lightningDisabled)
            {
                Destroy(exposureAnim);
            }
            else
            {
                exposureAnim.enabled = true;
            }
        }
    }

    public IEnumerator EnableParticles()
    {
        yield return new WaitForSeconds(particleDelay);
        for (int i = 0; i < particleObjects.Length; i++)
        {
            particleObjects[i].SetActive(true);
        }
    }

    public IEnumerator EnableLoader()
    {
        yield return new WaitForSeconds(loaderDelay);
        // A saved TexQuality means the player has already chosen, so the quality popup is skipped
        // and the bundle loader is shown straight away.
        if(PlayerPrefs.HasKey("TexQuality"))
        {
            int texQuality = PlayerPrefs.GetInt("TexQuality");
            @global.assetQuality = texQuality;
            bundleUI.gameObject.SetActive(true);

            // The dev note appears only for the Kongregate and Facebook modes. BundleLoadFinished
            // sets it again later for every mode except WEBTEST.
            if (@global.gameMode == @global.gameModes.KONGREGATE || @global.gameMode == @global.gameModes.FACEBOOK)
            {
                devNote.SetActive(true);
            }

            bundleUI.Show();
        }
        else
        {
            GraphicsQualityPopup.gameObject.SetActive(true);
            GraphicsQualityPopup.Show();
        }
    }

    /// <summary>
    /// Saves quality 0 so that EnableLoader skips the popup on later launches; SelectHighQuality
    /// does the same with 1.
    /// </summary>
    public void SelectLowQuality()
    {
        @global.assetQuality = 0;
        PlayerPrefs.SetInt("TexQuality", @global.assetQuality);
        GraphicsQualityPopup.Hide();
        bundleUI.gameObject.SetActive(true);
        if (@global.gameMode == @global.gameModes.KONGREGATE || @global.gameMode == @global.gameModes.FACEBOOK)
        {
            devNote.SetActive(true);
        }

        bundleUI.Show();
    }

    public void SelectHighQuality()
    {
        GraphicsQualityPopup.Hide();
        @global.assetQuality = 1;
        PlayerPrefs.SetInt("TexQuality", @global.assetQuality);

        bundleUI.gameObject.SetActive(true);
        if (@global.gameMode == @global.gameModes.KONGREGATE || @global.gameMode == @global.gameModes.FACEBOOK)
        {
            devNote.SetActive(true);
        }

        bundleUI.Show();
    }


	public void BundleLoadFinished()
	{
        // Recorded for GooglePlayTest, which checks this before starting Android login.
        assetsDownloaded = true;
        MyUtils.Log("bundle load finished");
        // UpdateKongDebug starts here and keeps refreshing the debug text every 0.1 seconds until
        // the coroutines are stopped.
        if(showKongDebug)
        {
            KongDebug.gameObject.SetActive(true);
            KongDebug2.gameObject.SetActive(true);
            StartCoroutine(UpdateKongDebug());
        } else
        {
            KongDebug.gameObject.SetActive(false);
            KongDebug2.gameObject.SetActive(false);
        }
        switch (@global.gameMode)
        {
            case @global.gameModes.APP:
                MyUtils.Log("showing app login panel");
                LoginPanel.gameObject.SetActive(true);
                devNote.SetActive(false);
                break;
            case @global.gameModes.ANDROID:
                googlePlayDialog.GetComponent<PanelHideShow>().ShowAll();
                devNote.SetActive(false);
                break;
            case @global.gameModes.FACEBOOK:
                MyUtils.Log("starting facebook login");
                StartFacebookLogin();
                devNote.SetActive(true);
                break;
            case @global.gameModes.KONGREGATE:
                // A guest, or a user ID of "0", gets the register dialog and its guest-polling
                // coroutine. A logged-in user gets the play button, which leads to StartKongLogin.
                if (Kongregate.isGuest || Kongregate.userId == "0")
                {
                    MyUtils.Log("Player is guest.");
                    KongregatePlayButton.SetActive(false);
                    ShowKongregateRegisterDialog();
                }
                else
                {
                    MyUtils.Log("Player is logged in");
                    KongregatePlayButton.SetActive(true);
                    devNote.SetActive(true);
                }
                // The LOADED metric is written only in Kongregate mode, whether the player is a
                // guest or logged in.
                MetricsManager.Write(MetricsManager.StatType.LOADED, 1);
                break;
            case @global.gameModes.WEB:
                MyUtils.Log("Starting web test");
                devNote.SetActive(false);
                // WebTest polls every 2 seconds for a web token. When it finds one, it switches
                // the mode to WEBTEST and asks the server to check it.
                StartCoroutine(WebTest(0f));
                break;
            // WEBTEST mode goes straight to the manual login panel.
            case @global.gameModes.WEBTEST:
                LoginPanel.gameObject.SetActive(true);
                break;
        }
	}

    public void BundleLoadFailed(string errorText)
    {
        // Passes this GameObject with the method names RetryBundleNo and RetryBundleYes alongside
        // the "Try Again" and "Refresh" labels. The raw error text is shown inside the message.
        NotifyPopup.instance.ShowChoiceDialog("Connection Failed", "Unable to download game assets, please connect to the internet. If you are connected and are still having difficulties, try the refresh option.\n<color=red>Error = " + errorText + "</color>", "Try Again",string.Empty, "Refresh",gameObject, "RetryBundleNo", string.Empty, "RetryBundleYes");
    }

    public void RetryBundleYes()
    {
        // Refresh empties Unity's asset bundle cache before reloading, so the bundles are
        // downloaded again rather than read from the cache.
        Caching.CleanCache();
        BundleLoader.instance.StartLoad();
    }

    public void RetryBundleNo()
    {
        BundleLoader.instance.StartLoad();
    }

    /// <summary>
    /// Reschedules itself every second. While connected but not ready (assets not downloaded, no
    /// user name, or login already started), it keeps retrying with no limit. While disconnected,
    /// it gives up once gpTryCount exceeds 3. For example, starting from 0 with no connection,
    /// checks at 0, 1, 2 and 3 seconds raise the count to 1 through 4, and the fourth check shows
    /// the dialog.
    /// </summary>
    public IEnumerator GooglePlayTest(float delay)
    {
        yield return new WaitForSeconds(delay);
        MyUtils.Log("Checking for google play services... current mode = " + @global.gameMode);
        if (AndroidManager.instance.isConnected())
        {
            MyUtils.Log("android is connected");
            if(assetsDownloaded && AndroidManager.instance.GetUserName() && !androidLoginStarted)
            {
                MyUtils.Log("starting android login");
                LoginPanel.gameObject.SetActive(false);
                googlePlayDialog.SetActive(false);
                StartAndroidLogin();
            }
            else
            {
                gpTryCount++;
                StartCoroutine(GooglePlayTest(1f));
            }
        }
        else
        {
            gpTryCount++;
            if(gpTryCount>3)
            {
                googlePlayDialog.SetActive(true);
                googlePlayDialog.GetComponent<PanelHideShow>().ShowAll();
            }
            else
            {
                StartCoroutine(GooglePlayTest(1f));
            }
        }
    }

	/// <summary>
	/// Its only effect on success is to set the mode to KONGREGATE, which Start has already set. It
	/// keeps polling every second while the connection or user ID is missing.
	/// </summary>
	public IEnumerator KongregateTest(float delay)
	{
		yield return new WaitForSeconds(delay);
		MyUtils.Log("Checking for kongregate... current mode =" + @global.gameMode);
        
		if (Kongregate.isConnected && Kongregate.userId!="0")
        {
            
			@global.gameMode = @global.gameModes.KONGREGATE;
			MyUtils.Log("Connected to kongregate...");

        }
		else
		{
			StartCoroutine(KongregateTest(1f));
		}
	}
    
    public IEnumerator WebTest(float delay)
    {
        yield return new WaitForSeconds(delay);
        MyUtils.Log("Checking for web login ... current mode =" + @global.gameMode);

        WebAutoLogin._instance.PollForWebToken();
        // Both an empty token and the literal string "null" count as no token yet.
        if (WebAutoLogin._webToken != string.Empty && WebAutoLogin._webToken != "null")
        {

            @global.gameMode = @global.gameModes.WEBTEST;
            MyUtils.Log("Connecting to web login...");
            ServerManager.instance.WebLoginCheck(WebAutoLogin._webToken);
            
        }
        else
        {
            StartCoroutine(WebTest(2f));
        }
    }

	public void ShowKongregateRegisterDialog()
	{
		MyUtils.Log("showing kongregate register dialog");
        // The modal block is moved to the last sibling first and the dialog after it, so the
        // dialog renders above the block.
        GameCanvas.instance.ShowModalBlock();
        ModalBlock.instance.transform.SetAsLastSibling();
		KongregateRegisterDialog.SetActive(true);
		KongregateRegisterDialog.transform.SetAsLastSibling();
		StartCoroutine(CheckIsGuest());
	}

	public void ShowRegisterBox()
	{
		MyUtils.Log("showing register box");
		
		if (Screen.fullScreen)
		{
			Screen.fullScreen = false;
		}
		Kongregate.ShowRegisterBox();
        

	}

	/// <summary>
	/// Polls every checkGuestTime seconds until the player is no longer a guest and has a non-zero
	/// ID. It then removes the modal block, hides the dialog if it is showing, and reveals the play
	/// button.
	/// </summary>
	public IEnumerator CheckIsGuest()
	{
		yield return new WaitForSeconds(checkGuestTime);
		if (!Kongregate.isGuest && Kongregate.userId != "0")
		{
			
			@global.gameMode = @global.gameModes.KONGREGATE;
			ModalBlock.instance.Hide();
			if (KongregateRegisterDialog.activeInHierarchy)
			{
				KongregateRegisterDialog.GetComponent<PanelHideShow>().Hide();
			}

            KongregatePlayButton.SetActive(true);
            devNote.SetActive(true);
        }
		else
		{
			MyUtils.Log("Kongregate user info not available...");
			StartCoroutine(CheckIsGuest());
		}
	}

	public IEnumerator UpdateKongDebug()
	{
        
		string userID = Kongregate.userId;
		string userName = Kongregate.username;
		string authToken = Kongregate.authToken;
		bool isGuest = Kongregate.isGuest;
		bool isConnected = Kongregate.isConnected;
		// The on-screen text includes the auth token, while the log line below leaves it out.
		string debugText = "UserID = " + userID + "\nuserName=" + userName + "\nauthToken=" + authToken + "\nisGuest=" + isGuest + "\nisConnected=" + isConnected;
		KongDebug.text = debugText;
		MyUtils.Log("UserID = " + userID + "\nuserName=" + userName + "\nisGuest=" + isGuest + "\nisConnected=" + isConnected);
		yield return new WaitForSeconds(.1f);
		StartCoroutine(UpdateKongDebug());
	}

	/// <summary>
	/// A user ID of "0" stops here with an error message. Otherwise the play button is disabled and
	/// faded out while the server checks the ID and token.
	/// </summary>
	public void StartKongLogin()
	{
		
		string userID = Kongregate.userId;
		string authToken = Kongregate.authToken;
		if(userID=="0")
        {
            ErrorMessage.text = "Unable to start Kongregate login - user ID not found.";
            return;
        }
		string debugText = "starting kong authenticate... userID = " + userID + " authToken = " + authToken;
		KongDebug2.text = debugText;
		MyUtils.Log("starting kong authenticate...");
        
        KongregatePlayButton.GetComponent<SimpleButton>().Disable();
        KongregatePlayButton.GetComponent<CanvasGroup>().DOFade(0f, 0.35f);
        ServerManager.instance.KongAuthCheck(userID, authToken);
	}

    public void KongAuthSucceeded()
    {
        StartKongGame();
    }

    public void KongAuthFailed()
    {
        // Undoes StartKongLogin's disable and fade so the player can try again.
        KongregatePlayButton.GetComponent<SimpleButton>().Enable();
        KongregatePlayButton.GetComponent<CanvasGroup>().alpha = 1.0f;
        ErrorMessage.text = "Login to Kongregate failed.";
    }

    public void TestKongLogin()
    {
        // A fixed test identity sent straight to LoginManager, skipping the server auth check in
        // StartKongLogin.
        string userID = "kong:test";
        string authToken = "test";

        MyUtils.Log("Test kong button clicked");
        LoginManager.instance.KongregateLogin(userID, authToken);
    }

	public void StartKongGame()
	{
		
		// The Kongregate ID gets a "kong:" prefix, and the user name is passed as the second
		// argument.
		string userID = "kong:" + Kongregate.userId;
		string userName = Kongregate.username;
		KongDebug.text = "starting kong game userID = " + userID + " name = " + userName;
        KongregatePlayButton.GetComponent<SimpleButton>().Disable();
        KongregatePlayButton.GetComponent<CanvasGroup>().DOFade(0f, 0.3f);
        LoginManager.instance.KongregateLogin(userID, userName);
	}

    public void WebLoginSucceeded(string userID, string userAlias)
    {
        StartAutoWebGame(userID, userAlias);
    }

    public void WebLoginFailed(string errorMessage)
    {
        // Restores both the Kongregate play button and the manual login button so either can be
        // used again.
        KongregatePlayButton.GetComponent<SimpleButton>().Enable();
        KongregatePlayButton.GetComponent<CanvasGroup>().alpha = 1.0f;
        ErrorMessage.text = "Login failed: error = " + errorMessage;
        loginButton.Enable();
    }

	public void StartAutoWebGame(string userID, string userAlias)
	{
		
		LoginManager.instance.AutoWebLogin(userID, userAlias);
	}

    public void StartFacebookLogin()
    {
        MyUtils.Log("starting facebook login");
    }

    public void StartAndroidLogin()
    {
        MyUtils.Log("StartAndroidLogin() called");

        if (AndroidManager.instance.GetUserName())
        {
            // StopAllCoroutines ends every coroutine on this component, including GooglePlayTest
            // polling, the Kongregate debug refresh and any pending splash reveals.
            StopAllCoroutines();
            androidLoginStarted = true;
            MyUtils.Log("Starting android login - player ID = " + Player.instance.playerName + " name = " + Player.instance.displayName);
            string userID = Player.instance.playerName;
            // The display name has diacritics removed before it is passed to LoginManager.
            string userName =  MyUtils.RemoveDiacritics(Player.instance.displayName);
            LoginManager.instance.AndroidLogin(userID, userName);

           
        }
        else
        {
            MyUtils.Log("Unable to retrieve android username");
            googlePlayDialog.SetActive(true);
            googlePlayDialog.GetComponent<PanelHideShow>().ShowAll();
            devNote.SetActive(false);
            // If no user name is available, the Google Play dialog is shown and polling restarts
            // with no delay.
            StartCoroutine(GooglePlayTest(0f));

        }
    }

    /// <summary>
    /// Freezes game time with timeScale 0 while the game is hidden, and restores normal speed with
    /// 1 when it is shown again.
    /// </summary>
    void OnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = 1;
        }
    }

    public void ToggleSound()
    {
        
        // The toggle's state has already changed, so currentState is the new setting. Turning
        // sound on restores the saved SoundVolume, or full volume if none is saved.
        if(soundToggle.currentState)
        {
            PlayerPrefs.SetInt("sound_toggle", 1);
            if (PlayerPrefs.HasKey("SoundVolume"))
            {
                float volume = PlayerPrefs.GetFloat("SoundVolume");
                AudioListener.volume = volume;
            }
            else
            {
                AudioListener.volume = 1.0f;
            }
            soundToggleText.text = "Sound is <color=green>on</color>";
        }
        else
        {
            PlayerPrefs.SetInt("sound_toggle", 0);
            AudioListener.volume = 0;
            soundToggleText.text = "Sound is <color=red>off</color>";
        }
    }

    /// <summary>
    /// Works only where the CheckURL plugin exists; Start calls it only on the WebGL player.
    /// </summary>
    public string CheckWebURL(){
        string hello = null;

        hello = CheckURL();

        return hello;
    }

    public void LoginFailed(string errorMessage)
    {
        ErrorMessage.text = "Login failed: " + errorMessage;
        loginButton.Enable();
        // In Android mode the started flag is cleared, so ShowGPLogin or GooglePlayTest can start
        // a new Android login.
        switch (@global.gameMode)
        {
            case @global.gameModes.ANDROID:
                androidLoginStarted = false;
                googlePlayDialog.GetComponent<PanelHideShow>().ShowAll();
                break;
        }
    }

    /// <summary>
    /// Starts Android login only if one is not already running. The Google Play dialog is hidden
    /// whenever the player is connected and a user name is available.
    /// </summary>
    public void ShowGPLogin()
    {
        
        if (AndroidManager.instance.isConnected() && AndroidManager.instance.GetUserName())
        {
            MyUtils.Log("Android connected, starting android login");
            if(!androidLoginStarted)
            {
                StartAndroidLogin();
            }

            googlePlayDialog.GetComponent<PanelHideShow>().HideAll();
            
        }
        else
        {
            NotifyPopup.instance.Show("Unable to connect to Google Play Games.", null, null);
        }
    }

    public void ShowManualLogin()
    {
        // Hides the Google Play dialog and opens the manual login panel instead.
        googlePlayDialog.GetComponent<PanelHideShow>().HideAll();
        LoginPanel.gameObject.SetActive(true);
    }
}
