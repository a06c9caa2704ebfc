/*
 * Keeps the most recent log lines in memory and sends them to support, as a prefilled mail on
 * mobile or a support web page elsewhere.
 */
using UnityEngine;
using System.Collections.Generic;

//stores local system logs for diagnostics
public class LogManager : MonoBehaviour {
	public static LogManager instance;
	List<string> logs;

	/// <summary>
	/// AddLog drops one oldest entry per add, so adding the 21st line removes the first.
	/// </summary>
	public static int maxLogs = 20;

	void Awake () {
		instance = this;
		logs = new List<string>();
	}

	public void SendEmail() {
		string email = @"bugs@game.example";
		string subject = MyEscapeURL("Storm Wars Bug Report");
		string body = "Thank you for reporting a bug! Please describe the problem below:\n\n\n\n\n\n------------------------------------------\nDebug Logs:\n";
		body += "Player: " + Player.instance.displayName + " Account:"  + Player.instance.playerName +  " Platform:" + Application.platform + "\n";
		for (int i =0; i < logs.Count; i++) {
			body += logs[i] + "\n";
		}
		// Backslashes are stripped before escaping; the body holds player name, account and
		// platform ahead of the stored lines.
		body = MyEscapeURL(body.Replace (@"\", string.Empty));
		Debug.Log("calling application openurl with body = " + body);
		Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
	}

	string MyEscapeURL (string url) {
		// EscapeURL writes spaces as '+', which a mailto link would show literally, so they become
		// %20.
		return WWW.EscapeURL(url).Replace("+","%20");
	}

	public void AddLog(string log) {
		logs.Add(log);

		if (logs.Count > maxLogs) {
			logs.RemoveAt(0);
		}
	}

	public void CSRequest() {
        switch (Application.platform) {
            case RuntimePlatform.IPhonePlayer:
            case RuntimePlatform.Android:
                SendEmail();
                break;
			default:
				if (@global.gameMode == @global.gameModes.FACEBOOK) {
					MyUtils.OpenURL ("https://facebook.game.example/support");
				} else {
					MyUtils.OpenURL("http://www.game.example/#support");
				}
				break;
        }
	}
}
