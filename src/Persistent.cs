using UnityEngine;
using System.Collections;

/// <summary>
/// Sits on the "Persistent" root, which survives scene loads and carries the shared AudioSource.
/// StartLoading runs the eight load steps one at a time; each step's Setup ends by calling
/// LoadStepFinished, which starts the next step on the following frame.
/// </summary>
public class Persistent : MonoBehaviour
{
    public static Persistent instance;
    public Player player;
    public Player opponent;

    static readonly string[] stepNames = {
        "Loading cards...",
        "Loading heroes...",
        "Loading missions...",
        "Loading equipment...",
        "Loading challenges...",
        "Loading rewards...",
        "Checking mail...",
        "Preparing saves..."
    };

    int currentStep = -1;
    bool loading = false;
    bool loaded = false;

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);

        // player is the local Player (isPlayer true), opponent the other one.
        if (player == null || opponent == null || !player.isPlayer || opponent.isPlayer)
        {
            Player[] players = gameObject.GetComponentsInChildren<Player>(true);
            for (int i = 0; i < players.Length; i++)
            {
                if (players[i].isPlayer) player = players[i];
                else opponent = players[i];
            }
        }
    }

    /// <summary>
    /// The steps run once per session: a later call (a second sign-in) goes straight to
    /// LoginManager.AssetsLoaded, and a call while the steps are running is ignored.
    /// </summary>
    public void StartLoading()
    {
        if (loaded)
        {
            MailManager.instance.Resume();
            LoginManager.instance.AssetsLoaded();
            return;
        }
        if (loading)
        {
            return;
        }
        loading = true;
        currentStep = 0;
        RunStep(currentStep);
    }

    public void LoadStepFinished()
    {
        if (!loading)
        {
            MyUtils.LogWarning("Persistent: load step finished while no load is running");
            return;
        }
        currentStep++;
        if (currentStep < stepNames.Length)
        {
            UpdatePanel(stepNames[currentStep]);
            StartCoroutine(RunStepNextFrame(currentStep));
        }
        else
        {
            UpdatePanel("Loading complete");
            loading = false;
            loaded = true;
            LoginManager.instance.AssetsLoaded();
        }
    }

    void UpdatePanel(string text)
    {
        if (PersistLoadingPanel.instance)
        {
            PersistLoadingPanel.instance.UpdateStep(text);
        }
    }

    IEnumerator RunStepNextFrame(int step)
    {
        yield return null;
        RunStep(step);
    }

    void RunStep(int step)
    {
        MyUtils.Log("Persistent load step " + (step + 1) + ": " + stepNames[step]);
        switch (step)
        {
            case 0: Factory.instance.Setup(); break;    // must run before any MakeCard or GetCardData
            case 1: HeroManager.instance.Setup(); break;
            case 2: MissionManager.instance.Setup(); break;
            case 3: EquipmentManager.instance.Setup(); break;
            case 4: ChallengeManager.instance.Setup(); break;
            case 5: EloRewards.instance.Setup(); break;
            case 6: MailManager.instance.Setup(); break;
            case 7: PlayerSaveManager.instance.Setup(); break;
        }
    }
}
