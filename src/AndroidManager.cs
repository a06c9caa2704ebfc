/*
 * Sets up and activates the Google Play Games platform at startup, then signs the local user in
 * through Unity's Social API with a delayed retry loop. The sign-in callback writes the connected
 * flag and attempt counter, and the status and profile methods read that flag, so they return
 * false until a sign-in succeeds. Score and achievement reports go straight to the Social API and
 * only log the outcome.
 */
using UnityEngine;
using System.Collections;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;

public class AndroidManager : MonoBehaviour {

	/// <summary>
	/// Set in Awake, so it refers to the most recently awakened component.
	/// </summary>
	public static AndroidManager instance;

	bool connected;
	int tryCount = 0;

	void Awake () {
		instance = this;
	}
	
	void Start () {
		// Only the Windows editor is skipped; every other platform, including other editors, runs
		// the setup.
		if (Application.platform != RuntimePlatform.WindowsEditor)
		{

			MyUtils.Log ("setting up google play games config");
			GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder builder = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder();

			PlayGamesClientConfiguration config = builder.Build();
			GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);

			PlayGamesPlatform.DebugLogEnabled = true;
			// Activate the Google Play Games platform
			PlayGamesPlatform.Activate();
			StartCoroutine(Connect());
		}
	}

	public IEnumerator Connect() {
		yield return new WaitForSeconds (0.5f);
		Social.localUser.Authenticate((bool success) => {
			MyUtils.Log ("Attempting to connect to google play games services...");
			if (success) {
				MyUtils.Log ("Authentication successful");
				string userInfo = "Username: " + Social.localUser.userName + 
					"\nUser ID: " + Social.localUser.id +
					"\nIsUnderage: " + Social.localUser.underage;
				MyUtils.Log(userInfo);
				connected = true;
			} else {
				MyUtils.Log ("Authentication failed");
				connected = false;
				// Only failures are counted, which gives three attempts in all: after the third
				// failure tryCount is 3 and no retry starts.
				tryCount ++;
				if(tryCount < 3){
					StartCoroutine (Connect ());
				}
			}
		});
	}

	public void RestartConnect(){
		// Stopping coroutines cancels any Connect still waiting on its delay before the count is
		// reset for a fresh three attempts.
		StopAllCoroutines ();
		tryCount = 0;
		StartCoroutine (Connect ());
	}

	public bool isConnected()
	{
		// A user name of "Lerpz" clears the flag, so this returns false for that name even after a
		// successful sign-in.
		if (Social.localUser.userName == "Lerpz"){ connected = false; }
		return connected;
	}

	public bool GetUserName()
	{
		if(connected){
		

		string uniqueID =  "MOB:" + Social.localUser.id;
		string usrName = MyUtils.RemoveDiacritics (Social.localUser.userName);
		// The name is cut to its first 16 characters after diacritics are removed, so a
		// 20-character name keeps 16.
		if (usrName.Length > 16) {
			usrName = usrName.Substring(0,16);
		}
		// Both Player fields are written only when connected, and true is then returned; otherwise
		// nothing is written.
		Player.instance.displayName = usrName;
		Player.instance.playerName = uniqueID;
			return true;
		}

		return false;
	}

	public void SetAchievementPercentage(string achievementName, float percentComplete)
	{
		Social.ReportProgress (achievementName, percentComplete, (bool success) => {
			MyUtils.Log ("Reporting achievement progress " + percentComplete + " for achievement " + achievementName + " success = " + success);
		});
	}

	public void ReportLeaderboard(string leaderboardName, int score)
	{
		Social.ReportScore (score, leaderboardName, (bool success) => {
			MyUtils.Log ("Posted leaderboard score " + score + " to " + leaderboardName + " success = " + success);
		});
	}

	public void AchievementClaimed(string ID)
	{
		MyUtils.Log ("attempting to claim android achievement = " + ID);
	}	

	public void ShowInviteFriends()
	{
	}
}
