/*
 * Makes a guest player and creates its general to reach home. It then loads each scene in
 * Scenes.Order and checks that the scene becomes active, and fails if any captured console output
 * contains "Exception:".
 */
using System;
using System.IO;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ScenesTests
{
    [Fact]
    public void EverySceneLoadsForANewPlayerWithoutAnException()
    {
        // Console output is captured inside the session and put back in finally, so a failing
        // assertion still restores it.
        TextWriter console = Console.Out;
        var output = new StringWriter();
        using (new Session())
        {
            Console.SetOut(output);
            try
            {
                Engine.Run(1f);
                LoginManager.instance.GuestButtonClicked();
                Engine.Run(3f);
                CreateGeneral general = LoginManager.instance.makeGeneral.GetComponent<CreateGeneral>();
                // SelectHero(1) and OkButton finish general creation, which is what sends the new
                // player home.
                general.SelectHero(1);
                general.OkButton();
                Engine.Run(3f);
                Assert.Equal("home", SceneManager.GetActiveScene().name);
                foreach (string scene in Scenes.Order)
                {
                    SceneManager.LoadScene(scene);
                    Engine.Run(3f);
                    Assert.Equal(scene, SceneManager.GetActiveScene().name);
                }
            }
            finally { Console.SetOut(console); }
        }
        Assert.DoesNotContain("Exception:", output.ToString());
    }
}
