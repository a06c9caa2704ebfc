/*
 * xUnit tests drive the splash scene inside a Session, advance it with Engine.Run, then check the
 * singleton managers and stored prefs. The first test runs two sessions on one prefs path, so the
 * second session shows that the saved quality choice is read back and the popup is skipped. The
 * second test clicks the sound toggle twice and checks the label, listener volume and stored pref.
 */
using System.IO;
using Host;
using UnityEngine.UI;
using UnityEngine;
using Xunit;

public class SplashTests
{
    [Fact]
    public void FirstStartAsksForQualityDownloadsTheBundlesAndShowsTheLoginPanel()
    {
        string prefs = Path.GetTempFileName();
        // Deleting the temp file leaves no prefs at that path, so the first session sees a first
        // start.
        File.Delete(prefs);
        using (new Session(prefsFile: prefs))
        {
            Engine.Run(4f);
            Assert.True(SplashSceneManager.instance.GraphicsQualityPopup.gameObject.activeSelf);
            SplashSceneManager.instance.SelectHighQuality();
            Engine.Run(10f);
            Assert.True(BundleLoader.instance.finished);
            Assert.Equal(2, BundleLoader.instance.loadedBundles.Count);
            Assert.True(SplashSceneManager.instance.LoginPanel.activeInHierarchy);
            Assert.True(LoginManager.instance.nameField.gameObject.activeInHierarchy);
        }
        // After the first session is disposed, the file is expected to hold the high-quality
        // choice as TexQuality 1.
        Assert.Contains("\"TexQuality\": 1", File.ReadAllText(prefs));
        using (new Session(prefsFile: prefs))
        {
            Engine.Run(10f);
            Assert.False(SplashSceneManager.instance.GraphicsQualityPopup.gameObject.activeSelf);
            Assert.True(SplashSceneManager.instance.LoginPanel.activeInHierarchy);
        }
        File.Delete(prefs);
    }

    [Fact]
    public void TheSoundToggleTurnsTheSoundOffAndOn()
    {
        using (new Session())
        {
            Engine.Run(1f);
            Button toggle = GameObject.Find("Canvas/Splash/SoundToggle").GetComponent<Button>();
            toggle.onClick.Invoke();
            // One click gives off, so the test relies on sound starting on.
            Assert.Equal("Sound is <color=red>off</color>", SplashSceneManager.instance.soundToggleText.text);
            Assert.Equal(0f, AudioListener.volume);
            Assert.Equal(0, PlayerPrefs.GetInt("sound_toggle"));
            toggle.onClick.Invoke();
            Assert.Equal("Sound is <color=green>on</color>", SplashSceneManager.instance.soundToggleText.text);
            Assert.Equal(1f, AudioListener.volume);
        }
    }
}
