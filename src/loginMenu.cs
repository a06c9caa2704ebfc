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
        StartCoroutine(ServerManager.instance.Request(json, LoginAnswered, LoginRefused));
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
        StartCoroutine(ServerManager.instance.Request(json, LoginAnswered, LoginRefused));
    }

    void LoginAnswered(JSONObject result)
    {
        ServerManager.instance.session = result.GetField("session").str;
        // LoginSucceeded remembers the name as typed; an account linked to another one then
        // plays as that one.
        LoginManager.instance.LoginSucceeded();
        LoginManager.instance.playerName = ServerManager.instance.player_name = result.GetField("name").str;
    }

    void LoginRefused(string errorMsg)
    {
        if (errorMsg == "Account disabled")
        {
            LoginManager.instance.PlayerBanned();
        }
        LoginManager.instance.LoginFailed(errorMsg);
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
        // The server says whether the new account may sign in at once.
        StartCoroutine(ServerManager.instance.Request(json,
            result => LoginManager.instance.RegistrationSuccess(result && result.HasField("auto_login") && result.GetField("auto_login").i == 1),
            LoginManager.instance.RegistrationFailed));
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
        StartCoroutine(ServerManager.instance.Request(json, result => LostPasswordDialog.instance.CodeSent(), errorMsg =>
        {
            if (errorMsg == "Player not found") LostPasswordDialog.instance.PlayerNotFound();
            else LostPasswordDialog.instance.OtherError(errorMsg);
        }));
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
        return ServerManager.instance.Request(json, result => LostPasswordDialog.instance.CodeAccepted(), errorMsg =>
        {
            if (errorMsg == "Incorrect code") LostPasswordDialog.instance.CodeIncorrect();
            else LostPasswordDialog.instance.OtherError(errorMsg);
        });
    }

    public void changePasswordRecoveryCode(string newPassword, string confirmPassword)
    {
        JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
        json.AddField("cmd", "reset_password");
        json.AddField("email", recoveryEmail);
        json.AddField("code", recoveryCode);
        json.AddField("password", newPassword);
        json.AddField("confirm_password", confirmPassword);
        StartCoroutine(ServerManager.instance.Request(json, result => LostPasswordDialog.instance.PasswordAccepted(),
            LostPasswordDialog.instance.OtherError));
    }
}
