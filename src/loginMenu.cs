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

    void Awake()
    {
        instance = this;
    }

    public void StartLogin()
    {
        throw new NotImplementedException();
    }

    public void StartKongLogin()
    {
        throw new NotImplementedException();
    }

    public void StartAutoLogin()
    {
        throw new NotImplementedException();
    }

    public void StartFacebookLogin()
    {
        throw new NotImplementedException();
    }

    public void StartAndroidLogin()
    {
        throw new NotImplementedException();
    }

    public void StartRegistration()
    {
        throw new NotImplementedException();
    }

    public void sendRecoveryCodeFunct(string email)
    {
        throw new NotImplementedException();
    }

    public IEnumerator VerifyRecoveryCode(string code)
    {
        throw new NotImplementedException();
    }

    public void changePasswordRecoveryCode(string newPassword, string confirmPassword)
    {
        throw new NotImplementedException();
    }
}
