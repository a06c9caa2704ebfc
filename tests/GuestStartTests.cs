/*
 * Starts a default Session, presses the guest button after one second and, three seconds later,
 * expects the loading slider at 8, card data loaded, the general-creation panel showing Grull and
 * Maren, and no player name yet.
 */
using Host;
using UnityEngine;
using Xunit;

public class GuestStartTests
{
    [Fact]
    public void PlayingAsGuestLoadsTheContentAndOffersTheTwoStartingHeroes()
    {
        using (new Session())
        {
            Engine.Run(1f);
            LoginManager.instance.GuestButtonClicked();
            Engine.Run(3f);
            Assert.Equal(8f, LoginManager.instance.loadingPanel.loadingSlider.value);
            Assert.True(Factory.instance.cardDatas.Count > 0);
            Assert.True(LoginManager.instance.makeGeneral.gameObject.activeInHierarchy);
            CreateGeneral general = LoginManager.instance.makeGeneral.GetComponent<CreateGeneral>();
            Assert.Equal("Grull", general.hero1Name.text);
            Assert.Equal("Maren", general.hero2Name.text);
            Assert.Equal("", Player.instance.playerName);
        }
    }
}
