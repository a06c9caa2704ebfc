/*
 * Previews an opponent's army for a mission. Show opens the panel over the modal block, fills a
 * locked list with the mission's cards in deck display, sets the hero portrait and both equipment
 * slots, then unlocks the list 0.2 s later. Close clears the list and hides the panel and the
 * block.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class VisionPopup : MonoBehaviour
{
    public TextMeshProUGUI titleText;

    public ItemListManager itemList;

    public HeroPortrait heroPortrait;

    public EquipmentButton eq1;
    public EquipmentButton eq2;

    public void Show(MissionData mission)
    {
        GetComponent<PanelHideShow>().Show();
        ModalBlock.instance.Show(false);
        // The block and then the popup are moved last, so the popup draws above the block.
        ModalBlock.instance.transform.SetAsLastSibling();
		transform.SetAsLastSibling();

        titleText.text = "You have a vision of "+mission.opponentDisplayName+"'s army...";

        itemList.ClearItems();
        itemList.Lock();
        for(int i = 0; i < mission.cards.Count; i++)
        {
            Card card = Factory.MakeCard(mission.cards[i]);
            // Parenting with worldPositionStays false keeps the card's local layout values rather
            // than its world ones.
            card.transform.SetParent(this.transform, false);
            card.cardConfigurator.displayMode = CardConfigurator.displayModes.DECK;
            card.transform.localScale = Vector3.one;
            card.ConfigureAll();
            card.transform.localScale = Vector3.one;

            itemList.AddItem(card.gameObject, 0, 0);
        }

        heroPortrait.heroData = mission.opponentHero;
        heroPortrait.Configure();

        eq1.myEquipment = mission.eq1;
        eq2.myEquipment = mission.eq2;
        eq1.Configure();
        eq2.Configure();
        StartCoroutine(Unlock());
    }

    IEnumerator Unlock()
    {
        yield return new WaitForSeconds(0.2f);
        itemList.Unlock();
    }

    public void Close()
    {
        itemList.ClearItems();
        GetComponent<PanelHideShow>().Hide();
        ModalBlock.instance.Hide();
    }
}
