using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Client of the sign-in service: log-in (name and password, or a platform id), registration and
/// password recovery. LoginManager fills the form fields before each Start call; outcomes go back
/// to LoginManager and LostPasswordDialog.
/// </summary>
public class loginMenu : MonoBehaviour
{
    public static loginMenu instance;

    public string formNick;
    public string formPassword;
    public string formAlias;

    public string formNickREG;
    public string formPasswordREG;
    public string formConfirmPasswordREG;
    public string formEmailREG;
    public string formConfirmEmailREG;

    // What the lost-password dialog entered so far; each step sends the earlier ones too.
    string recoveryEmail = string.Empty;
    string recoveryCode = string.Empty;

    void Awake()
    {
        instance = this;
    }

    //-----------------------------------------------
    //  log in
    //-----------------------------------------------

    public void StartLogin()
    {
        JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
        json.AddField("cmd", "login");
        json.AddField("name", formNick);
        json.AddField("password", formPassword);
        StartCoroutine(WaitForLoginRequest(ServerManager.instance.DoJSONRequestOverHTTP(json)));
    }

    public void StartKongLogin()
    {
        StartPlatformLogin("kongregate");
    }

    public void StartAutoLogin()
    {
        StartPlatformLogin("web");
    }

    public void StartFacebookLogin()
    {
        StartPlatformLogin("facebook");
    }

    public void StartAndroidLogin()
    {
        StartPlatformLogin("android");
    }

    /// <summary>
    /// Platform sign-ins send the platform's user id with no password; the platform has already
    /// vouched for it.
    /// </summary>
    void StartPlatformLogin(string platform)
    {
        JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
        json.AddField("cmd", "platform_login");
        json.AddField("name", formNick);
        json.AddField("alias", formAlias);
        json.AddField("platform", platform);
        StartCoroutine(WaitForLoginRequest(ServerManager.instance.DoJSONRequestOverHTTP(json)));
    }

    IEnumerator WaitForLoginRequest(WWW www)
    {
        // Wait until the request returns.
        yield return www;

        string errorMsg = ErrorOf(www, "login");
        if (errorMsg == "null")
        {
            JSONObject result = new JSONObject(www.text).GetField("result");
            ServerManager.instance.session = result.GetField("session").str;
            // LoginSucceeded remembers the name as typed; an account linked to another one then
            // plays as that one.
            LoginManager.instance.LoginSucceeded();
            LoginManager.instance.playerName = ServerManager.instance.player_name = result.GetField("name").str;
        }
        else
        {
            if (errorMsg == "Account disabled")
            {
                LoginManager.instance.PlayerBanned();
            }
            LoginManager.instance.LoginFailed(errorMsg);
        }
    }

    /// <summary>
    /// The error text of an answer: the word null on success, as CrewManager reads it.
    /// </summary>
    static string ErrorOf(WWW www, string cmd)
    {
        if (www.error != null)
        {
            MyUtils.LogError(cmd + " error: " + www.error, false);
            return www.error;
        }
        MyUtils.Log(cmd + " got request answered: " + www.text, true);
        JSONObject error = new JSONObject(www.text).GetField("error");
        return error ? error.ToString().Trim(new char[] { '"' }) : "Unreadable server answer";
    }

    //-----------------------------------------------
    //  registration
    //-----------------------------------------------

    public void StartRegistration()
    {
        JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
        json.AddField("cmd", "register");
        json.AddField("name", formNickREG);
        json.AddField("password", formPasswordREG);
        json.AddField("confirm_password", formConfirmPasswordREG);
        json.AddField("email", formEmailREG);
        json.AddField("confirm_email", formConfirmEmailREG);
        StartCoroutine(WaitForRegistrationRequest(ServerManager.instance.DoJSONRequestOverHTTP(json)));
    }

    IEnumerator WaitForRegistrationRequest(WWW www)
    {
        yield return www;

        string errorMsg = ErrorOf(www, "register");
        if (errorMsg == "null")
        {
            JSONObject result = new JSONObject(www.text).GetField("result");
            // The server says whether the new account may sign in at once.
            bool autoLogin = result && result.HasField("auto_login") && result.GetField("auto_login").i == 1;
            LoginManager.instance.RegistrationSuccess(autoLogin);
        }
        else
        {
            LoginManager.instance.RegistrationFailed(errorMsg);
        }
    }

    //-----------------------------------------------
    //  password recovery: e-mail, then the code sent to it, then the new password
    //-----------------------------------------------

    public void sendRecoveryCodeFunct(string email)
    {
        recoveryEmail = email;
        JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
        json.AddField("cmd", "send_recovery");
        json.AddField("email", email);
        StartCoroutine(WaitForRecoveryCodeRequest(ServerManager.instance.DoJSONRequestOverHTTP(json)));
    }

    IEnumerator WaitForRecoveryCodeRequest(WWW www)
    {
        yield return www;

        string errorMsg = ErrorOf(www, "send_recovery");
        if (errorMsg == "null")
        {
            LostPasswordDialog.instance.CodeSent();
        }
        else if (errorMsg == "Player not found")
        {
            LostPasswordDialog.instance.PlayerNotFound();
        }
        else
        {
            LostPasswordDialog.instance.OtherError(errorMsg);
        }
    }

    /// <summary>
    /// Run by the lost-password dialog's own StartCoroutine.
    /// </summary>
    public IEnumerator VerifyRecoveryCode(string code)
    {
        recoveryCode = code;
        JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
        json.AddField("cmd", "verify_recovery");
        json.AddField("email", recoveryEmail);
        json.AddField("code", code);
        WWW www = ServerManager.instance.DoJSONRequestOverHTTP(json);
        yield return www;

        string errorMsg = ErrorOf(www, "verify_recovery");
        if (errorMsg == "null")
        {
            LostPasswordDialog.instance.CodeAccepted();
        }
        else if (errorMsg == "Incorrect code")
        {
            LostPasswordDialog.instance.CodeIncorrect();
        }
        else
        {
            LostPasswordDialog.instance.OtherError(errorMsg);
        }
    }

    public void changePasswordRecoveryCode(string newPassword, string confirmPassword)
    {
        JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
        json.AddField("cmd", "reset_password");
        json.AddField("email", recoveryEmail);
        json.AddField("code", recoveryCode);
        json.AddField("password", newPassword);
        json.AddField("confirm_password", confirmPassword);
        StartCoroutine(WaitForPasswordChangeRequest(ServerManager.instance.DoJSONRequestOverHTTP(json)));
    }

    IEnumerator WaitForPasswordChangeRequest(WWW www)
    {
        yield return www;

        string errorMsg = ErrorOf(www, "reset_password");
        if (errorMsg == "null")
        {
            LostPasswordDialog.instance.PasswordAccepted();
        }
        else
        {
            LostPasswordDialog.instance.OtherError(errorMsg);
        }
    }
}
