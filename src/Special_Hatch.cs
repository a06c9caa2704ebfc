/*
 * Runs a countdown on a card and, when it reaches zero, swaps the card's data for a randomly
 * picked one. Each ProcessSpecial call lowers hatchTurns by one. On a non-final call it shows the
 * remaining count and a shake effect. On the call that brings it to zero, it plays the end effect
 * and clears intrinsic specials. It then installs a fresh copy of one of hatchCards, carries the
 * old specials over, and notifies allies as if a card had just entered play.
 */
#define USE_LOGS
using System.Collections.Generic;
using UnityEngine;

public class Special_Hatch : MonoBehaviour {
    public CardData[] hatchCards;
    public GameObject hatchEffectPrefab;
    public GameObject shakeEffectPrefab;
    public GameObject endHatchEffectPrefab;
    public int hatchTurns;

    Card myCard;
    Special mySpecial;
    RectTransform centerAnchor;

    private void ProcessSpecial()
    {
        // The card and Special are looked up on the first call only and cached for later turns.
        if (myCard == null)
        {
            myCard = GetComponentInParent<Card>();
            mySpecial = GetComponent<Special>();
        }
        mySpecial.hadTargets = true;
        hatchTurns--;
        // Only the exact zero hits this branch, so with hatchTurns 3 the card hatches on the third
        // call.
        if (hatchTurns == 0)
        {
            GameObject newHatchEffect = Instantiate(endHatchEffectPrefab);
            newHatchEffect.transform.SetParent(myCard.centerAnchor.transform, false);
            myCard.ClearIntrinsicSpecials();
            // Holds the outgoing card data's specials list so it can still be read after cardData
            // is replaced below.
            List<Special> specialsCopy = myCard.cardData.specials;
            // The int overload of Random.Range excludes its upper bound; with 3 hatch cards the
            // index is 0, 1 or 2.
            int cardIndex = UnityEngine.Random.Range(0, hatchCards.Length);
            CardData newCard = Instantiate(hatchCards[cardIndex]);
            newCard.transform.SetParent(myCard.transform);
            myCard.cardData = newCard;
            myCard.cardData.CheckImageLoaded();
            // A card whose colour matches the hero's race gets +1 max and current defense once,
            // and monoBonusApplied stops it being granted again.
            if (myCard.cardData.cardColor == mySpecial.myPlayer.selectedHero.heroRace && !myCard.cardData.monoBonusApplied)
            {
                myCard.cardData.maxDefense++;
                myCard.cardData.defense++;
                myCard.cardData.monoBonusApplied = true;
            }

            myCard.RefreshAllIn(0.5f);
            for (int i = 0; i < specialsCopy.Count; i++)
            {
                myCard.AddSpecial(specialsCopy[i]);
            }
            GamePlayer.instance.lastCardEntered = myCard;
            CardSpots.instance.NotifyAllies(mySpecial.mySpot, "OnAllyCardEnteredPlay");
            // The new card data brings its own attack, so an Intimidated or Terrified special on
            // the card lowers it by 1 or 2 here.
            if (mySpecial.myCard.HasSpecial("Intimidated"))
            {
                myCard.cardData.attack--;
            }
            else if (mySpecial.myCard.HasSpecial("Terrified"))
            {
                myCard.cardData.attack -= 2;
            }
        }
        else
        {
            GameObject newHatchEffect = Instantiate(hatchEffectPrefab);
            // The label shows the turns still left, followed by an inline sprite tag.
            newHatchEffect.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = hatchTurns.ToString() + "<sprite=11>";
            newHatchEffect.transform.SetParent(myCard.centerAnchor.transform, false);
            GameObject newEffect = Instantiate(shakeEffectPrefab);
            newEffect.transform.SetParent(myCard.transform, false);
        }
    }
}
