/*
 * Shows arena chest status: a countdown while the chest regenerates, then a slider of wins toward
 * winsToChest. The chest opens once the time has passed and enough wins are stored on
 * Player.instance. UpdateChestTime reschedules itself each second until the remaining time reaches
 * zero, then switches to the progress view. DoChestReward seeds Unity's Random from the saved
 * seed, opens the popup, then draws a new seed, resets wins, starts the next regeneration period
 * and saves at once. OnDisable stops all coroutines here, so a pending DoChestReward is dropped if
 * the object is disabled during openChestDelay.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using UnityEngine.UI;

public class ArenaChestUI : MonoBehaviour
{
  public GameObject timeGroup;
  public GameObject sliderGroup;

  public OpenChestPopup openChestPopup;

  public Slider slider;
  public Tooltip sliderTip;
  public TextMeshProUGUI sliderText;

  public TextMeshProUGUI timerText;

  public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt winsToChest = 5;
  /// <summary>
  /// 28800 seconds is eight hours between chests.
  /// </summary>
  public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt chestRegenSecs = 28800;

  public static ArenaChestUI instance;

  public float openChestDelay = 2f;

  private void Start()
  {
    System.DateTime now = SystemTime.Now;
    if(now > Player.instance.nextArenaChest)
    {
      // Both conditions must hold; time passed with too few wins shows the slider instead of
      // opening.
      if(Player.instance.arenaChestWins >= winsToChest)
      {
        timeGroup.SetActive(true);
        sliderGroup.SetActive(false);
        StartCoroutine(UpdateChestTime(0f));
        StartCoroutine(DoChestReward());
      }
      else
      {
        ShowGoalProgress();
      }
    }
    else
    {
      timeGroup.SetActive(true);
      sliderGroup.SetActive(false);
      StartCoroutine(UpdateChestTime(0f));
    }

  }

  public void OnEnable()
  {
    StopAllCoroutines();
    StartCoroutine(UpdateChestTime(0f));
  }

  public void OnDisable()
  {
    StopAllCoroutines();
  }

  private void ShowGoalProgress()
  {
    timeGroup.SetActive(false);
    sliderGroup.SetActive(true);

    slider.maxValue = winsToChest;
    slider.value = Player.instance.arenaChestWins;

    // With winsToChest 5 and 3 wins this gives 2 and "2 wins to open!"; with 4 wins it gives 1 and
    // the singular text.
    int winsNeeded = winsToChest - Player.instance.arenaChestWins;

    if(winsNeeded > 1)
      sliderText.text = winsNeeded + " wins to open!";
    else
      sliderText.text = "1 win to open!";

    sliderTip.tooltipText = "Earn a special <color=yellow>Arena Chest</color> by winning <color=white>" + winsNeeded
      + "</color> more arena battles. Opens immediately and does not take a chest slot.";
  }

  private IEnumerator UpdateChestTime(float delay)
  {
    yield return new WaitForSeconds(delay);

    timeGroup.SetActive(true);
    sliderGroup.SetActive(false);

    System.TimeSpan remaining = Player.instance.nextArenaChest.Subtract(SystemTime.Now);

    double secondsRemaining = remaining.TotalSeconds;
    if(secondsRemaining > 0)
    {
      // 3725 seconds gives 1 hour, 125 left, then 2 minutes and 5 seconds, shown as "1 h, 2 m";
      // under an hour, minutes and seconds are shown.
      int totalSecs = (int)secondsRemaining;
      int hoursRemaining = totalSecs / 3600;
      totalSecs = totalSecs - (hoursRemaining * 3600);
      int minsRemaining = totalSecs / 60;
      totalSecs = totalSecs - (minsRemaining * 60);

      string timeText = "ready in\n";
      if(hoursRemaining > 1)
      {
        timeText = timeText + "<sprite=11><color=white>" + hoursRemaining + "</color> h, <color=white>" + minsRemaining + "</color> m ";
      }
      else if(hoursRemaining == 1)
      {
        timeText = timeText + "<sprite=11><color=white>" + hoursRemaining + "</color> h, <color=white>" + minsRemaining + "</color> m ";
      }
      else
      {
        timeText = timeText + "<sprite=11><color=white>" + minsRemaining + "</color> m, <color=white>" + totalSecs + "</color> s ";
      }
      timerText.text = timeText;

      StartCoroutine(UpdateChestTime(1f));
    }
    else//when done waiting, show player their goal progress
    {
      ShowGoalProgress();
    }
  }

  public IEnumerator DoChestReward()
  {
    yield return new WaitForSeconds(openChestDelay);
    GameCanvas.instance.ShowModalBlock();
    ModalBlock.instance.transform.SetAsLastSibling();
    openChestPopup.transform.SetAsLastSibling();
    openChestPopup.GetComponent<PanelHideShow>().Show();
    openChestPopup.gameObject.SetActive(true);
    // Seeding before Show ties the Random draws that follow to the saved seed until it is replaced
    // below.
    UnityEngine.Random.seed = Player.instance.arenaChestSeed;
    openChestPopup.Show();

    Player.instance.arenaChestSeed = MyUtils.GetSeed();
    Player.instance.arenaChestWins = 0;
    // The next chest time counts from the moment the reward opens, not from the previous deadline.
    Player.instance.nextArenaChest = SystemTime.Now.AddSeconds(chestRegenSecs);
    timeGroup.SetActive(true);
    sliderGroup.SetActive(false);
    StartCoroutine(UpdateChestTime(0f));
    PlayerSaveManager.instance.SaveImmediately();
  }
}
