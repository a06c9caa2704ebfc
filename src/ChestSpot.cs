/*
 * One chest slot in the chest panel. Configure reads the slot's chest and unlock start time from
 * the Player arrays at playerChestIndex, then shows an empty slot, an idle chest, a running timer
 * or a chest ready to open. While a timer runs, UpdateTime recomputes the remaining seconds once a
 * second from the stored start time and updates the text, the slider and the gem price from
 * CalcOpenGemCost. OpenButton picks an action by state in the order ready, locked, unlocking,
 * idle, and hands opening, spot purchase and paid unlock to ChestsPanel. Because the start time is
 * kept in Player.chestUnlockTimes, reconfiguring the slot resumes the countdown from the real
 * elapsed time.
 */
using CodeStage.AntiCheat.ObscuredTypes;

using System.Collections;

using System.Collections.Generic;
using TMPro;
using System;
using UnityEngine;
using UnityEngine.UI;
using GameAnalyticsSDK;
using PlayFab.ClientModels;
using PlayFab;



public class ChestSpot : MonoBehaviour
{
    /// <summary>
    /// Index into Player.currentChests and chestUnlockTimes; ChestsPanel.Refresh sets it before it
    /// calls Configure, which reads those arrays with it.
    /// </summary>
    public int playerChestIndex = -1;
    public GameObject timerPanel;
    public TextMeshProUGUI timerText;
    public Image chestImage;
    public GameObject openButton;
    public TextMeshProUGUI buttonText;
    public GameObject unlockingGroup;
    public Slider unlockSlider;
    public GameObject openParticle;
    public double secondsRemaining;

    public GameObject unlockSpotGroup;
    public GameObject unlockSpotParticle;
    public TextMeshProUGUI unlockSpotPriceText;

    public AudioClip unlockSound;
    public float unlockSoundVolume;
    public RewardTable chest;

    /// <summary>
    /// Start of the unlock countdown; DateTime(1,1,1) means the countdown has not started.
    /// </summary>
    DateTime unlockTime;

    public bool isLocked = false;
    public int unlockPrice;
    bool isUnlocking = false;
    bool readyToOpen = false;

    public GameObject chestNameGroup;
    public TextMeshProUGUI chestNameText;

    /// <summary>
    /// Gem price of opening a chest of each tier at once with its full time left; these values are
    /// shared by all slots.
    /// </summary>
    public static int unlockWoodCost = 1;
    public static int unlockSilverCost = 2;
    public static int unlockGoldCost = 4;
    public static int unlockEpicCost = 8;

    public void Configure()
    {
        chest = Player.instance.currentChests[playerChestIndex];
        unlockTime = Player.instance.chestUnlockTimes[playerChestIndex];

        unlockSpotParticle.gameObject.SetActive(false);
        // Stops any running UpdateTime loop before a new one may start, so two loops never tick
        // the same slot.
        StopAllCoroutines();
        readyToOpen = false;

        if (chest)
        {
            chestNameGroup.SetActive(true);
            chestNameText.text = chest.chestName + " chest";

            chestImage.gameObject.SetActive(true);
            DateTime unlockTimeDefault = new DateTime(1, 1, 1);
            chestImage.sprite = chest.chestImage;
            openButton.SetActive(true);
            if (unlockTime == unlockTimeDefault)
            {
                isUnlocking = false;
                buttonText.text = "Unlock Chest";
                timerPanel.SetActive(false);
                unlockingGroup.SetActive(false);
            }
            else
            {
                isUnlocking = true;
                timerPanel.SetActive(true);
                DateTime currentTime = SystemTime.Now;
                TimeSpan difference = currentTime.Subtract(unlockTime);
                // Remaining time is openSeconds minus the time since the start: openSeconds 3600,
                // started 1000 seconds ago, leaves 2600.
                secondsRemaining = (double)chest.openSeconds - difference.TotalSeconds;

                if (secondsRemaining <= 0)
                {
                    buttonText.text = "<color=green>Open Chest</color>";
                    timerPanel.SetActive(false);
                    unlockingGroup.SetActive(false);
                    openParticle.SetActive(true);
                    readyToOpen = true;
                }
                else
                {
                    unlockingGroup.SetActive(true);
                    StartCoroutine(UpdateTime(0));
                }
            }
        }
        else
        {
            chestNameGroup.SetActive(false);
            chestImage.gameObject.SetActive(false);
            timerPanel.SetActive(false);
            openButton.SetActive(false);
            unlockingGroup.SetActive(false);
        }

        if (isLocked)
        {
            unlockSpotGroup.SetActive(true);
        }
        else
        {
            unlockSpotGroup.SetActive(false);
        }

        // The price and the Unlock label appear only for a locked spot that has a price, and
        // ChestsPanel.Refresh assigns a price to the first locked spot only.
        if (isLocked && unlockPrice > 0)
        {
            unlockSpotPriceText.gameObject.SetActive(true);
            unlockSpotPriceText.text = unlockPrice.ToString() + "<sprite=4>";
            buttonText.text = "Unlock";
            openButton.gameObject.SetActive(true);
        }
        else
        {
            unlockSpotPriceText.gameObject.SetActive(false);
        }
    }



    IEnumerator UpdateTime(float delay)
    {
        yield return new WaitForSeconds(delay);

        DateTime currentTime = SystemTime.Now;
        TimeSpan difference = currentTime.Subtract(unlockTime);

        secondsRemaining = (double)chest.openSeconds - difference.TotalSeconds;

        if (secondsRemaining > 0)
        {
            // Splits the whole seconds into parts: 5000 gives 1 hour, 23 mins and 20 secs and is
            // shown as hours and minutes, while under an hour 150 gives 2 mins, 30 secs.
            int totalSecs = (int)secondsRemaining;
            int hoursRemaining = totalSecs / 3600;
            totalSecs -= hoursRemaining * 3600;
            int minsRemaining = totalSecs / 60;
            totalSecs -= minsRemaining * 60;
            string timeText;
            if (hoursRemaining > 1)
            {
                timeText = "<color=white>" + hoursRemaining.ToString() + "</color> hours, <color=white>" + minsRemaining.ToString() + "</color> mins";
            }
            else if (hoursRemaining == 1)
            {
                timeText = "<color=white>" + hoursRemaining.ToString() + "</color> hour, <color=white>" + minsRemaining.ToString() + "</color> mins";
            }
            else
            {
                timeText = "<color=white>" + minsRemaining.ToString() + "</color> mins, <color=white>" + totalSecs.ToString() + "</color> secs";
            }
            timerText.text = timeText;
            buttonText.text = "<color=green>Open Now!</color> (" + CalcOpenGemCost() + "<sprite=4>)";

            // Progress runs from 0 to 1: with 3600 in total and 2600 left, the slider is at about
            // 0.28.
            float pctComplete = (chest.openSeconds - (float)secondsRemaining) / chest.openSeconds;
            unlockSlider.value = pctComplete;

            // Re-runs itself one second later in a new coroutine until the time is up.
            StartCoroutine(UpdateTime(1));
        }
        else
        {
            isUnlocking = false;
            readyToOpen = true;
            timerPanel.SetActive(false);
            unlockingGroup.SetActive(false);
            openParticle.SetActive(true);
            buttonText.text = "<color=green>Open Chest</color>";
        }
    }

    public int CalcOpenGemCost()
    {
        // The price scales with the fraction of time left, is truncated and has one added: gold
        // cost 4 with 60% left gives 2.4, then 2 + 1 = 3 gems. With no time left the price is 1,
        // and a tier not listed below also gives 1.
        float pctRemaining = (float)secondsRemaining / chest.openSeconds;
        int fullCost = 0;

        switch (chest.chestType)
        {
            case RewardTable.chestTypes.GOLD:
                fullCost = unlockGoldCost;
                break;
            case RewardTable.chestTypes.SILVER:
                fullCost = unlockSilverCost;
                break;
            case RewardTable.chestTypes.WOOD:
                fullCost = unlockWoodCost;
                break;
            case RewardTable.chestTypes.EPIC:
                fullCost = unlockEpicCost;
                break;
        }
         float price = (float)fullCost * pctRemaining;
        fullCost = (int)price + 1;

        return fullCost;
    }

    public void OpenButton()
    {
        // The checks run in this order, so a ready chest opens even on a locked spot, and a locked
        // spot's purchase comes before the paid unlock.
        if (readyToOpen)
        {
            ChestsPanel.instance.OpenChest(playerChestIndex);
            // Clear and Configure rebuild the slot after ChestsPanel.OpenChest has emptied it in
            // Player.currentChests.
            Clear();
            Configure();
        }
        else if (isLocked)
        {
            if (Player.instance.gems >= unlockPrice)
            {
                ChestsPanel.instance.UnlockChestSpot(this);
            }
            else
            {
                NotifyPopup.instance.ShowNavigate("Need Gems!", "You do not have enough <sprite=4> to unlock this. Get more <sprite=4> now?", "getGems");
            }
        }

        else if (isUnlocking)
        {
            ChestsPanel.instance.PayUnlock(this);
        }
        else
        {
            isUnlocking = true;
            unlockTime = SystemTime.Now;
            // Stores the start time in Player so that later Configure calls resume the countdown.
            Player.instance.chestUnlockTimes[playerChestIndex] = unlockTime;
            timerPanel.SetActive(true);
            unlockingGroup.SetActive(true);
            SoundPlayer.instance.Play(unlockSound, unlockSoundVolume);
            StartCoroutine(UpdateTime(0));
        }
    }

    public void Clear()
    {
        // Stops the timer loop and hides the chest visuals; the flags and chestNameGroup are left
        // for the next Configure.
        StopAllCoroutines();
        timerPanel.SetActive(false);
        chestImage.gameObject.SetActive(false);
        openButton.gameObject.SetActive(false);
        unlockingGroup.SetActive(false);
        openParticle.gameObject.SetActive(false);
    }

    public void PlayUnlockParticle()
    {
        unlockSpotParticle.gameObject.SetActive(true);
    }

}
