/*
 * Registers itself as the static instance on Awake; its pause handler, invite dialog and
 * referral-failure methods have empty bodies.
 */
#region

using UnityEngine;

#endregion

public class FacebookManager : MonoBehaviour
{
    public static FacebookManager instance;

    #region Init

    private void Awake()
    {
        instance = this;
    }

    
    private void OnApplicationPause(bool pauseStatus)
    {
    }
    #endregion

    

    public void ShowInviteDialog()
    {

    }

    public void ReferralFailed()
    {
    }
}
