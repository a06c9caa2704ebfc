/*
 * Keeps a web login token and user fields in statics for a browser build. PollForWebToken asks the
 * hosting page, through Application.ExternalCall, to run WebLogin_GetToken with this object's name
 * and the callback name. The page's reply arrives in SetWebToken, which stores it as text.
 */
using UnityEngine;
using UnityEngine.UI;

public class WebAutoLogin : MonoBehaviour
{
    public static WebAutoLogin _instance;

    public static string _webToken = string.Empty;
    private static string _username = string.Empty;
    private static string _userId = "0";
    public static bool loadWebAutoLogin = true;

    #region Properties

    /// <summary>
    /// Gets the singleton instance.
    /// </summary>
    private static WebAutoLogin instance
    {
        get
        {
            // Unity's overloaded bool test treats a destroyed component as missing, so a new
            // GameObject carrying the component is created then; its Awake also sets _instance.
            if (!_instance)
            {
                GameObject go = new GameObject ("WebAutoLogin");
                _instance = go.AddComponent<WebAutoLogin> ();
            }
            return _instance;
        }
    }

    public static string username
    {
        get { return _username; }
    }

    public static string userId
    {
        get { return _userId; }
    }

    #endregion // Properties

    private void Awake ()
    {
		MyUtils.Log("Awake WebAutoLogin", false);
        _instance = this;
    }

    public void PollForWebToken()
    {
        Application.ExternalCall("WebLogin_GetToken", "WebAutoLogin", "SetWebToken");
    }

	void Start()
	{
		if (loadWebAutoLogin)
		{
			MyUtils.Log("Trying to load WebAutoLogin API", false);
		}
	}

	public void SetWebToken(object returnValue)
	{
		MyUtils.Log("WebAutoLogin:SetWebToken", false);
		// Whatever type the page returns is stored as its ToString text.
		_webToken = returnValue.ToString();
	}
}
