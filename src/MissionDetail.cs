using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

/// <summary>
/// Mission briefing dialog. It shows the mission's name, description, opponent portrait, rewards
/// and completion stars, and it starts or cancels the mission. UpdateStats builds all of this from
/// currentMission and currentGroup, so both must be set before Awake and before each enable.
/// Random-dungeon missions are generated once per loaded deck index and cached, so reopening the
/// dialog shows the same dungeon. While the dialog is enabled, the modal block is shown and camera
/// controls are off; OnDisable restores both. Starting or cancelling is reported to a PlayMaker FSM
/// as MISSION_STARTED or MISSION_CANCELED.
/// </summary>
public class MissionDetail : MonoBehaviour
{

    public static MissionDetail instance;

    public GameObject modalBlock;
    public TextMeshProUGUI missionNameText;
    public TextMeshProUGUI missionDescriptionText;
    public TextMeshProUGUI missionCountText;
    public HeroPortrait opponentPortrait;
    /// <summary>
    /// Stars for completions; UpdateStats indexes them up to numComp, so numComp must not exceed
    /// this array's length.
    /// </summary>
    public GameObject[] completeStars;

    public bool dialogOpen = false;

    public MissionGroup currentGroup;
    public MissionData currentMission;

    HeroData missionHero;
    /// <summary>
    /// Generated random missions, indexed by HotkeyManager.instance.loadedDeck.
    /// </summary>
    MissionData[] storedRandomMissions;

    public GameObject difficultyGroup;

    public RewardItem rewardItemPrefab;

    public ItemListManager rewardList;
    public TextMeshProUGUI heroName;

    public PlayMakerFSM notifyFSM;

    public GameObject DifficultyButton;
    public ChooseDifficultyPopup chooseDifficultyPopup;


    void Awake()
    {
        instance = this;

        // Ten slots, so loaded deck indices 0 to 9 are valid here; a larger index throws in
        // RefreshRandom.
        storedRandomMissions = new MissionData[10];
        // currentMission is read before UpdateStats' own null check, so it has to be assigned
        // before Awake.
        UpdateStats();
    }

    void OnEnable()
    {
        UpdateStats();
        dialogOpen = true;
        // Resets the typewriter so the description is typed out again on each opening.
        missionDescriptionText.GetComponent<Typewriter>().Reset();

        modalBlock.SetActive(true);
        ModalBlock.instance.Show(false);
        // Moves the dialog to the end of its parent so it draws above its siblings, including the
        // modal block.
        transform.SetAsLastSibling();

        if (CameraController.instance)
        {
            CameraController.instance.controlsEnabled = false;
        }
    }

    void OnDisable()
    {
        dialogOpen = false;
        ModalBlock.instance.Hide();
        if (CameraController.instance)
        {
            CameraController.instance.controlsEnabled = true;
        }
    }


    /// <summary>
    /// Rebuilds the random dungeon mission and saves it so the user cannot open the dialog multiple times and click start for a a bunch of different dungeons
    /// </summary>
    public void RefreshRandom()
    {
        int deckIndex = HotkeyManager.instance.loadedDeck;

        // check to see if we already created a random dungeon
        if (storedRandomMissions[deckIndex] != null)
        {
            MissionManager.instance.currentMission = storedRandomMissions[deckIndex];
            currentMission = storedRandomMissions[deckIndex];
        }
        else
        {
            // MakeDungeon builds from MissionManager's current mission; the result replaces it
            // there and is reused for this deck from then on.
            storedRandomMissions[deckIndex] = RandomDungeonMaker.instance.MakeDungeon(MissionManager.instance.currentMission);
            MissionManager.instance.currentMission = storedRandomMissions[deckIndex];
            currentMission = storedRandomMissions[deckIndex];
        }

    }

    public void UpdateStats()
    {
        
        // Check to see if this is a random dungeon mission, if so unlink it and make a new one
        bool randomMission = false;


        // A mission counts as random when it carries a RandomMission component.
        if (currentMission.GetComponent<RandomMission>() != null)
        {
            randomMission = true;
        }

        if (randomMission)
        {
            // Swaps currentMission for the cached or newly built random mission before anything
            // below reads it.
            RefreshRandom();
        }

        if (randomMission)
        {
            currentMission.BuildOpponentDeck(0);
            MissionManager.instance.autoSelectMission = true;
        }
        else
        {
            // Opponent strength grows with the group's rank; e.g. completeRank 2 passes 10.
            currentMission.BuildOpponentDeck(currentGroup.completeRank * 5);
        }

        missionCountText.text = currentMission.missionName;
        missionDescriptionText.text = currentMission.missionDescription;
        missionNameText.text = currentMission.missionName;
        opponentPortrait.heroData = MissionData.createdHero;
        if (!randomMission)
        {
            // e.g. an opponentLevel of 3 at completeRank 2 shows level 13; random missions show
            // the base level.
            opponentPortrait.fixedLevel = currentMission.opponentLevel + (currentGroup.completeRank * 5);
        }
        else
        {
            opponentPortrait.fixedLevel = currentMission.opponentLevel;
        }
        opponentPortrait.fixedCards = currentMission.GetCardCount(currentGroup.completeRank);
        opponentPortrait.Configure();
        heroName.text = currentMission.opponentDisplayName;


        // Rewards

        rewardList.ClearItems();

        if (currentMission)
        {

            if (currentMission.randomChest)
            {
                RewardItem newItem = Instantiate(rewardItemPrefab);
                newItem.rewardType = RewardItem.rewardTypes.RANDOMCHEST;
                rewardList.AddItem(newItem.gameObject, 0, 0);
            }

            // Add Chest if there is one
            else if (currentMission.rewardTable != null && currentGroup.reducedDifficulty == -1 && currentGroup.completeRank < 3)
            {
                RewardTable theChest = currentMission.GetMissionChest(currentGroup.completeRank);
                if (theChest != null)
                {
                    RewardItem newItem = Instantiate(rewardItemPrefab);
                    // A chest type not listed here leaves the prefab's default reward type.
                    switch (theChest.chestType)
                    {
                        case RewardTable.chestTypes.WOOD:
                            newItem.rewardType = RewardItem.rewardTypes.WOODCHEST;
                            break;
                        case RewardTable.chestTypes.SILVER:
                            newItem.rewardType = RewardItem.rewardTypes.SILVERCHEST;
                            break;
                        case RewardTable.chestTypes.GOLD:
                            newItem.rewardType = RewardItem.rewardTypes.GOLDCHEST;
                            break;
                        case RewardTable.chestTypes.EPIC:
                            newItem.rewardType = RewardItem.rewardTypes.EPICCHEST;
                            break;
                        case RewardTable.chestTypes.STEEL:
                            newItem.rewardType = RewardItem.rewardTypes.STEELCHEST;
                            break;
                    }

                    rewardList.AddItem(newItem.gameObject, 0, 0);
                }
            }

            // Add cards if this is the first battle
            if (currentGroup.completeRank == 0)
            {
                for (int i = 0; i < currentMission.rewardCards.Length; i++)
                {
                    RewardItem newItem = Instantiate(rewardItemPrefab);
                    newItem.rewardType = RewardItem.rewardTypes.CARD;
                    Card card = Factory.MakeCard(currentMission.rewardCards[i], false);
                    card.cardConfigurator.displayMode = CardConfigurator.displayModes.DECK;
                    card.ConfigureAll();
                    // Passing false keeps the card's local layout when it moves under the reward
                    // slot.
                    card.transform.SetParent(newItem.cardSpot.transform, false);
                    newItem.cardSpot.add(card, true);
                    rewardList.AddItem(newItem.gameObject, 0, 0);
                }

                DifficultyButton.SetActive(false);
            }
            else if (currentGroup.OnFirstMission())
            {
                DifficultyButton.SetActive(true);
            }
            else
            {
                DifficultyButton.SetActive(false);
            }

            // Add XP
            if (currentMission.XPReward > 0)
            {
                RewardItem newItem = Instantiate(rewardItemPrefab);
                newItem.rewardType = RewardItem.rewardTypes.XP;
                // XPReward only decides whether the item appears; the amount shown comes from
                // MissionManager.GetXPReward.
                newItem.rewardAmount = MissionManager.instance.GetXPReward();
                rewardList.AddItem(newItem.gameObject, 0, 0);
            }


            if (currentGroup.doNotAdvance)
            {
                difficultyGroup.SetActive(false);                
            }
            else
            {
                difficultyGroup.SetActive(true);

                // Difficulty
                // Show a star for each number of times beaten
                int numComp = 0;
                // A reducedDifficulty other than -1 overrides the rank for the star count.
                if (currentGroup.reducedDifficulty != -1)
                {
                    numComp = currentGroup.reducedDifficulty;
                }
                else
                {
                    numComp = currentGroup.completeRank;
                }

                for (int i = 0; i < completeStars.Length; i++)
                {
                    completeStars[i].gameObject.SetActive(false);
                }

                for (int i = 0; i < numComp; i++)
                {
                    completeStars[i].gameObject.SetActive(true);
                    // Stars appear one after another: 1, 1.5, then 2 seconds for the first three,
                    // with their sound on the same delay.
                    completeStars[i].GetComponent<Effect_Scale>().startDelay = 1 + (i * 0.5f);
                    completeStars[i].GetComponent<PlayAudio>().delays[0] = 1 + (i * 0.5f);
                }
            }

            // Add gold
            if (currentMission.goldReward > 0)
            {
                RewardItem newItem = Instantiate(rewardItemPrefab);
                newItem.rewardType = RewardItem.rewardTypes.GOLD;
                newItem.rewardAmount = currentMission.goldReward;
                rewardList.AddItem(newItem.gameObject, 0, 0);
            }
        }
        else
        {
            MyUtils.LogWarning("Mission Detail - no current mission set!");
        }

    }

    public void StartMission()
    {

        // The active deck is overwritten from the selected slot before it is checked for cards.
        Player.instance.deck.Copy(Player.instance.deckSlots[Player.instance.selectedDeck]);

        if (Player.instance.deck.cards.Count > 0)
        {
            // When energy is disabled globally, the cost check is skipped.
            if (Player.instance.energy >= currentMission.energyCost || !GlobalSetup.instance.useEnergy)
            {

                // Stars are hidden before the mission starts.
                for (int i = 0; i < completeStars.Length; i++)
                {
                    completeStars[i].SetActive(false);
                }

                notifyFSM.SendRemoteFsmEvent("MISSION_STARTED");
            }
            else
            {
                NotifyPopup.instance.ShowNavigate("Out of Energy!", "You are out of energy. Refresh your energy for 1<sprite=4>?", "refreshEnergy");
            }
        }
        else
        {
            NotifyPopup.instance.ShowNavigate("No Army!", "You need an army before you can begin this mission. Build an army now?", "deck");
        }
    }

    public void Cancel()
    {
        GetComponent<PanelHideShow>().Hide();
        dialogOpen = false;
        ModalBlock.instance.Hide();

        notifyFSM.SendRemoteFsmEvent("MISSION_CANCELED");
    }

    public void ShowArmyButton()
    {
        MissionManager.instance.autoSelectMission = true;
        LevelManager.instance.LoadLevelFade("deck");
    }

    public void ShowChooseDifficulty()
    {
        chooseDifficultyPopup.gameObject.SetActive(true);
        chooseDifficultyPopup.Show(currentMission, currentGroup);
    }

    public void ChooseDifficultyClosed()
    {
        // Restores the stacking after the difficulty popup closes: modal block, then this dialog
        // on top.
        ModalBlock.instance.transform.SetAsLastSibling();
        transform.SetAsLastSibling();
    }

    public void ReplayDialog()
    {        
        // Cancel runs first, closing the dialog and sending MISSION_CANCELED before the talk
        // restarts.
        Cancel();
        MissionSceneManager.instance.RestartTalk();
    }
}
