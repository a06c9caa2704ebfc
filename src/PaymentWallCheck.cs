/*
 * Polls a web payment wall through ServerManager for transaction state, but only when
 * paywallEnabled is set and the game mode is WEB or WEBTEST. CheckPaywall starts one polling
 * coroutine, which reschedules itself after every poll. TransactionIncoming and CCDialogClosed
 * change how fast it polls. PaywallStatus handles a reported state: it shows a message, grants
 * goods and resets polling. Loading the splash scene stops polling and clears initialized, so
 * CheckPaywall can start it again.
 */
using UnityEngine;
using System.Collections;

public class PaymentWallCheck : MonoBehaviour 
{
    public static PaymentWallCheck instance;

    public bool paywallEnabled = false;
    bool transactionIncoming = false;
    /// <summary>
    /// Counts down the remaining polls after the card dialog closes; CCDialogClosed sets it to
    /// pollRetries.
    /// </summary>
    int pollCount;
    public float firstPollDelay = 1f;
    public float standardPollDelay = 300f;
    public float dialogOpenDelay = 5f;
    public int pollRetries = 10;
    bool initialized = false;
    float pollDelay;

    void Awake()
    {
        instance = this;
    }

    public void CheckPaywall()
    {
        if (paywallEnabled)
        {
            if ((@global.gameMode == @global.gameModes.WEB) || (@global.gameMode == @global.gameModes.WEBTEST))
            {
                // initialized prevents a second polling chain; only the splash scene clears it.
                if (!initialized)
                {
                    MyUtils.Log("Checking paywall inventory...");
                    initialized = true;
                    pollDelay = firstPollDelay;
                    StartCoroutine(PollPaywall());
                }
            }
        }
    }

    public void OnLevelWasLoaded(int level)
    {
        string whichScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

        if(whichScene == "splash")
        {
            StopAllCoroutines();
            initialized = false;
        }
    }

    public void TransactionIncoming()
    {
        MyUtils.Log("Transaction incoming called");
        transactionIncoming = true;
        // Drops the current wait, so the next poll comes after dialogOpenDelay and not after the
        // rest of a long wait.
        StopAllCoroutines();
        pollDelay = dialogOpenDelay;
        StartCoroutine(PollPaywall());
    }

    IEnumerator PollPaywall()
    {
        MyUtils.Log("Checking paywall status...");
        yield return new WaitForSeconds(pollDelay);
        ServerManager.instance.PaywallGetState();

        // With pollRetries 10 after CCDialogClosed and no incoming transaction, pollCount 10 gives
        // a standardPollDelay wait and drops to 9, and so on. Once it reaches 0, or while a
        // transaction is flagged, the waits use dialogOpenDelay.
        if (transactionIncoming || (pollCount <= 0))
        {
            pollDelay = dialogOpenDelay;
        } else
        {
            pollDelay = standardPollDelay;
        }

        pollCount--;
        if (pollCount < 0)
        {
            pollCount = 0;
        }
        // Every poll schedules the next one, so polling only ends through StopAllCoroutines.
        StartCoroutine(PollPaywall());

    }

    public void PaywallStatus(int state, int amount, string productName, string errorMessage)
    {
        MyUtils.Log("Paywall status called with state=" + state + " amount = " + amount + " name = " + productName + " error = " + errorMessage);
        bool stopPolling = true;
        // -1 is an error, 0 and 201 mean complete and grant the goods, 200 is under review, 202 is
        // declined, and 999 keeps polling unchanged. Any other value just closes the dialog and
        // resets without a message.
        switch (state)
        {
            case -1:
                MyUtils.LogError("Paywall error = " + errorMessage);
                NotifyPopup.instance.Show("Credit card transaction failed. Payment wall error = " + errorMessage);
                break;

            case 0:
                NotifyPopup.instance.Show("Your transaction is complete and items have been added to your inventory.");
                GiveGoodies(amount, productName);
                break;
            case 200:
                NotifyPopup.instance.Show("Your transaction is currently under review and may take up to 5 minutes to process.");
                break;
            case 201:
                NotifyPopup.instance.Show("Your transaction is complete and items have been added to your inventory.");
                GiveGoodies(amount, productName);
                break;
            case 202:
                NotifyPopup.instance.Show("Your credit card transaction was declined.");
                break;
            case 999:
                stopPolling = false;
                break;            
        }

        // Every state except 999 closes the card dialog, clears the retry count and the
        // transaction flag, and restarts a single poll chain at standardPollDelay.
        if(stopPolling)
        {
            if(CreditChargePopup.instance)
            {
                CreditChargePopup.instance.CloseDialog();
            }
            pollCount = 0;
            transactionIncoming = false;
            StopAllCoroutines();
            pollDelay = standardPollDelay;
            StartCoroutine(PollPaywall());
        }
    }

    public void GiveGoodies(int amount, string productName)
    {
        SpecialPurchaseData[] specialPurchasedatas = SpecialPurchaseManager.instance.purchaseDatas;
        MyUtils.Log("awarding items: " + amount + " " + productName);
        // "gems" adds to both the balance and the purchased total. Any other name is matched
        // against paymentWallName, only the first match is granted, and an unknown name grants
        // nothing.
        if ((productName == "gems"))
        {
            Player.instance.gems += amount;
            Player.instance.gemsFromPurchases += amount;
            PlayerSaveManager.instance.SaveImmediately();
        } else {
            for (int i = 0; i < (specialPurchasedatas.Length); i++)
            {
                if ((productName == specialPurchasedatas[i].paymentWallName))
                {
                    SpecialPurchaseManager.instance.ItemPurchased(specialPurchasedatas[i]);
                    StoreSceneManager.instance.SpecialPurchaseSucceeded(specialPurchasedatas[i]);
                    PlayerSaveManager.instance.SaveImmediately();
                    break;
                }
            }
        }
    }

    public void CCDialogClosed()
    {
        MyUtils.Log("Credit card dialog was closed");
        pollCount = pollRetries;
    }

}
