/*
 * Plays the reward animation of a completion dialog. StartAnim fills in the texts, raises a modal
 * block, disables the buttons and works out how many icons to fly and how fast. Fly then runs
 * after initialDelay and restarts itself until the counted reward reaches reward. Each flight
 * spawns a gem or coin icon, plays its sound and tweens the icon to the matching destination while
 * shrinking it; the last flight re-enables the buttons. CloseDialog hides the panel and the modal
 * block and notifies an optional FSM, and ViewChallenges also opens the challenges popup.
 */
using System.Collections;

using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using GameAnalyticsSDK;
using TMPro;
using PlayFab;


public class ChallengeComplete : MonoBehaviour
{

    public enum rewardTypes { GEMS, GOLD };
    public rewardTypes rewardType = rewardTypes.GOLD;


    /// <summary>
    /// Set in Awake to the most recently awakened instance.
    /// </summary>
    public static ChallengeComplete instance;

    /// <summary>
    /// Amount already covered by flown icons; StartAnim resets it and each flight adds numPerAnim.
    /// </summary>
    private int rewardCount = 0;
    private int numPerAnim = 0;

    public float initialDelay = 1f;
    public float animTime;
    private float animDelay;

    public int reward = 15;
    public float endScale = 0.25f;

    public QuestUI challengeDialog;

    public GameObject gemIcon;
    public GameObject coinIcon;
    public TextMeshProUGUI rewardOverview;
    public Transform gemAnimDestination;
    public Transform coinAnimDestination;

    private AudioSource myAudio;

    public AudioClip gemSound;
    public string gemSoundName;

    public float gemSoundVolume = 0.5f;

    public AudioClip coinSound;
    public string coinSoundName;

    public float coinSoundVolume = 0.5f;

    public SimpleButton okButton;
    public SimpleButton viewChallenges;

    public PlayMakerFSM notifyFSM;

    public string title = "Challenge Complete!";
    public string description = string.Empty;

    public TextMeshProUGUI headerText;
    public TextMeshProUGUI descriptionText;

    public void Awake()
    {
        myAudio = GetComponent<AudioSource>();
        instance = this;
    }

    public void StartAnim()
    {
        gemSound = BundleLoader.LoadSound(gemSoundName);
        coinSound = BundleLoader.LoadSound(coinSoundName);

        headerText.text = title;
        descriptionText.text = description;

        rewardCount = 0;

        GameCanvas.instance.ShowModalBlock();
        transform.SetAsLastSibling();

        // The buttons stay disabled until Fly has counted the full reward.
        okButton.Disable();
        if (viewChallenges != null)
        {
            viewChallenges.Disable();
        }
        switch(rewardType)
        {
            case rewardTypes.GEMS:
                rewardOverview.text = "<color=white>" + reward.ToString() + "</color> <sprite=4> awarded!";
                break;
            case rewardTypes.GOLD:
                rewardOverview.text = "<color=white>" + reward.ToString() + "</color> <sprite=2> awarded!";
                break;
        }
        



        float animDur = 1.5f;

        // Small rewards fly one icon each, spread over 1.5 seconds: reward 5 gives a 0.3 second
        // gap.
        if(reward <= 10)
        {
            animDelay = animDur / reward;
            numPerAnim = 1;
        }
        else
        {
            // Larger rewards use a fixed 0.06 second gap over about 2.5 seconds, or roughly 41.7
            // flights, and batch the icons: reward 100 gives 2 per flight and 50 flights, while
            // reward 15 truncates to 0 and is raised to 1 below.
            animDur = 2.5f;
            animDelay = 0.06f;

            float animSeconds = animDur / animDelay;
            numPerAnim = (int)(reward / animSeconds);
        }

        if(numPerAnim < 1)
        {
            numPerAnim = 1;
        }

        StartCoroutine(Fly(initialDelay));
    }

    IEnumerator Fly(float delay)
    {
        yield return new WaitForSeconds(delay);

        GameObject flyer;
        if (rewardType == rewardTypes.GEMS)
        {
            flyer = Instantiate<GameObject>(gemIcon);
            myAudio.PlayOneShot(gemSound, gemSoundVolume);
        }
        else
        {
            flyer = Instantiate<GameObject>(coinIcon);
            SoundPlayer.instance.Play(coinSound, coinSoundVolume);
        }
        flyer.gameObject.SetActive(true);
        flyer.transform.SetParent(this.transform, false);
        // Coin flyers also start at the gem icon's position and scale.
        flyer.transform.position = gemIcon.transform.position;
        flyer.transform.localScale = gemIcon.transform.localScale;

        if (rewardType == rewardTypes.GEMS)
        {
            flyer.transform.DOMove(gemAnimDestination.position, animTime).SetEase(Ease.OutSine);
        }
        else
        {
            flyer.transform.DOMove(coinAnimDestination.position, animTime).SetEase(Ease.OutSine);
        }
        flyer.transform.DOScale(endScale, animTime);
        // Each flyer is destroyed when its tween time ends.
        Destroy(flyer, animTime);

        // With reward 0 one icon still flies, since the first flight raises rewardCount to 1 and
        // the loop then stops.
        rewardCount += numPerAnim;

        if (rewardCount < reward)
        {
            int rewardLeft = reward - rewardCount;
            if (rewardLeft < 0)
            {
                rewardLeft = 0;
            }
            // Each step starts a new coroutine after animDelay instead of looping inside this one.
            StartCoroutine(Fly(animDelay));
        }
        else
        {            
            okButton.Enable();
            if (viewChallenges)
            {
                viewChallenges.Enable();
            }

        }

    }

    public void CloseDialog()
    {
        this.GetComponent<PanelHideShow>().Hide();
        ModalBlock.instance.gameObject.SetActive(false);
        if(notifyFSM)
        {
            // Tells the FSM that the dialog closed, when one is assigned.
            notifyFSM.SendRemoteFsmEvent("DIALOG_CLOSED");
        }
    }

    public void ViewChallenges()
    {
        CloseDialog();
        NotifyPopup.instance.ShowChallenges();
    }



}
