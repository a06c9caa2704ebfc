/*
 * Shows another player's profile from a MissionData: name, score, hero, cards and equipment, with
 * kick, promote, duel and mail actions. Show registers the static instance and builds a hero and a
 * card list only when the player has cards. It picks which crew actions to show from the viewer's
 * own crew rank, and the list stays locked until a coroutine unlocks it 0.2 s later. Promote and
 * mail close this dialog before opening theirs, and kicking asks for confirmation first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class ViewPlayerDialog : MonoBehaviour
{
    public static ViewPlayerDialog instance;
    public TextMeshProUGUI nameText;

    public TextMeshProUGUI eloText;

    public HeroPortrait heroPortrait;

    public ItemListManager itemList;

    public MissionData myPlayer;

    private HeroData myHero;

    public GameObject kickButton;
    public GameObject promoteButton;
    public PromoteDialog promoteDialog;
    public SimpleButton duelButton;
    
    public EquipmentButton eq1;
    public EquipmentButton eq2;

    public void Show(MissionData player, CrewMember.privledges priv)
    {
        instance = this;
        myPlayer = player;
        GetComponent<PanelHideShow>().Show();

        GameCanvas.instance.ShowModalBlock();
        ModalBlock.instance.transform.SetAsLastSibling();
		transform.SetAsLastSibling();

        nameText.text = player.opponentDisplayName;

        // The shown score is Elo above 400, floored at zero: 1200 shows 800.
        int playerElo = player.eloScore - 400;
        if(playerElo < 0)
            playerElo = 0;
        eloText.text = playerElo +" <sprite=9>";

        // The hero from the previous Show is destroyed before a new one may be made, so repeated
        // opens keep at most one.
        if( myHero != null)
        {
            Destroy(myHero.gameObject);
        }

        if(player.cards.Count > 0)
        {
            heroPortrait.gameObject.SetActive(true);
            myHero = HeroManager.instance.MakeHero(player.opponentHero.heroName);
            myHero.transform.SetParent(this.transform);
            myHero.level = player.opponentLevel;
            heroPortrait.heroData = myHero;
            heroPortrait.fixedLevel = player.opponentLevel;
            heroPortrait.Configure();
        }
        else
        {
            heroPortrait.gameObject.SetActive(false);
        }



        itemList.ClearItems();

        CrewMember member = CrewSceneManager.instance.myMember;
        itemList.Lock();

        // Viewing your own entry hides both actions before rank is checked, so a captain cannot
        // kick or promote themself.
        if(member.member_name == player.opponentName)
        {
            promoteButton.SetActive(false);
            kickButton.SetActive(false);
        }
        else if(member.privledge == CrewMember.privledges.CAPTAIN)
        {
            promoteButton.SetActive(true);
            kickButton.SetActive(true);
        }
        else if(member.privledge == CrewMember.privledges.QUARTERMASTER)
        {
            promoteButton.SetActive(false);

            // quartermaster can kick lower members
             if(priv < member.privledge)
            {
                kickButton.SetActive(true);
            }
            else
            {
                kickButton.SetActive(false);
            }
        }
        else
        {
            promoteButton.SetActive(false);
            kickButton.SetActive(false);
        }

        MyUtils.Log("view player name = "+player.opponentName+" member name = "+CrewSceneManager.instance.myMember.member_name, false);


        // Duel is enabled only when there are cards to fight.
        if(player.cards.Count > 0)
        {
            duelButton.Enable();
            for(int i =0; i < player.cards.Count; i++)
            {
                Card card = Factory.MakeCard(player.cards[i]);
                card.cardConfigurator.displayMode = CardConfigurator.displayModes.DECK;
                card.ConfigureAll();
                itemList.AddItem(card.gameObject, 0, 0);
            }
        }
        else
        {
            duelButton.Disable();
        }



        eq1.myEquipment = player.eq1;
        eq2.myEquipment = player.eq2;
        eq1.Configure();
        eq2.Configure();

        // Items are added while the list is locked; unlocking waits 0.2 s.
        StartCoroutine(Unlock());
    }

    IEnumerator Unlock()
    {
        yield return new WaitForSeconds(0.2f);
        itemList.Unlock();
    }

    public void PromoteButton()
    {
        Close();

        promoteDialog.gameObject.SetActive(true);
        promoteDialog.Show(myPlayer);
    }

    public void KickButton()
    {
        // The popup is given this object and the method name KickYes for the confirm answer.
        NotifyPopup.instance.ShowConfirmation("Remove player?", "Remove <color=white>"+myPlayer.opponentDisplayName+"</color> from the crew?", this.gameObject, "KickYes");
    }

    public void KickYes()
    {
        // Only sends the request; closing the dialog and refreshing the crew happen in
        // KickSuccess.
        CrewManager.instance.KickPlayer(myPlayer.opponentName);
    }

    public void KickSuccess()
    {
        Close();
        CrewSceneManager.instance.RefreshCrew();
    }

    public void DuelButton()
    {
        // The mission data object is reparented under the battle manager before the mission starts
        // with it.
        myPlayer.transform.SetParent(QuickbattleManager.instance.transform);
        QuickbattleManager.instance.StartMission(myPlayer, GamePlayer.gameModes.DIRECT);
    }

    public void Close()
    {
        itemList.ClearItems();
        GetComponent<PanelHideShow>().Hide();
        ModalBlock.instance.Hide();
    }

    public void SendMailButton()
    {
        Close();
        NotifyPopup.instance.ShowMail(SendMailDialog.modes.PLAYER, myPlayer.opponentDisplayName);
    }


}
