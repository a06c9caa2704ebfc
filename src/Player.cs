/*
 * Holds one side's state for the card game, either the local player or the opponent, chosen by
 * isPlayer: hero, decks, health, energy, currencies, chests, rankings and anti-cheat counters.
 * Combat code calls Damage and Heal, which change health at once or after a delay through
 * coroutines that also spawn floating text. A coroutine chain regenerates energy, and
 * CalcEnergyGain first catches up on time that passed while away. Decks live in deckSlots and
 * heroSlots; LoadDeck copies a slot into the working deck, and SaveDeck copies it back into the
 * slot named by selectedDeck. Chests sit in fixed arrays sized by maxChestSpots and are indexed in
 * step with their unlock times and seeds.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using TMPro;

public class Player : MonoBehaviour
{
    /// <summary>
    /// Awake fills one of these two statics depending on isPlayer, so the last Player of each kind
    /// to wake is the one that other code and this class's instance.* writes reach.
    /// </summary>
    public static Player instance = null;
    public static Player opponentInstance = null;
    /// <summary>
    /// Awake replaces a hero set here with a clone parented under this object, so hero changes made
    /// during play touch the copy, not the assigned original.
    /// </summary>
    public HeroData m_selectedHero;

    /// <summary>
    /// The setter checks the hero's images and then trims the working deck to maxArmy. LoadDeck
    /// writes the backing field directly and skips both steps.
    /// </summary>
    public HeroData selectedHero
    {
        get { return m_selectedHero; }
        set
        {
            m_selectedHero = value;
            
            //we need to make sure that we're halting real images form loading too soon
              if (m_selectedHero)
              {
                  m_selectedHero.CheckImages();
                  //cull the deck's cards to match maximum army size in-combat
                  if (deck && deck.cards.Count > maxArmy)
                  {
                      // With 12 cards and maxArmy 10, removeCount is 2 and start is 9, so indices
                      // 9 and 10 are removed and the count ends at 10.
                      int oldLength = deck.cards.Count;
                      int removeCount = oldLength - (maxArmy);
                      int start = maxArmy - 1;
                      deck.cards.RemoveRange(start, removeCount);
                  }
                  
              }
        }
    }

    public string playerName;
    string m_displayName;

    public string displayName
    {
        get { return m_displayName; }

        set { m_displayName = value; }
    }

    /// <summary>
    /// This is the hero's base health plus equipment bonuses, and 0 when no hero is selected. Heal
    /// clamps to this value unless overHeal is set.
    /// </summary>
    public int maxHealth
    {
        get
        {
            
            if (m_selectedHero)
            {
                return m_selectedHero.maxHealth + healthBonus;
            }
            else
            {
                return 0;
            }
        }
    }

    /// <summary>
    /// This has no null check on the hero, unlike maxHealth, so it needs a selected hero.
    /// </summary>
    public int maxArmy
    {
        get { return (m_selectedHero.armySize + armyBonus); }
    }

    /// <summary>
    /// This sums healthMod from both equipment slots of the working deck. Each slot that is empty,
    /// like a missing deck, adds nothing.
    /// </summary>
    public int healthBonus
    {
        get
        {
            int hb = 0;
            if (deck)
            {
                if (deck.eq1)
                {
                    hb += deck.eq1.healthMod;
                }
                if (deck.eq2)
                {
                    hb += deck.eq2.healthMod;
                }
            }
            return hb;
        }
    }

    /// <summary>
    /// The first slot is assigned instead of added, but the total starts at 0, so the result is
    /// still the sum of both slots' armyMod.
    /// </summary>
    public int armyBonus
    {
        get
        {

            int shipArmyBonus = 0;
            if (deck)
            {
                if (deck.eq1)
                {
                    shipArmyBonus = deck.eq1.armyMod;
                }

                if (deck.eq2)
                {
                    shipArmyBonus += deck.eq2.armyMod;
                }
            }
            return shipArmyBonus;
        }
    }

    public int health = 10;
    /// <summary>
    /// The currency is stored as an ObscuredInt, which keeps it encoded in memory. The gold
    /// property below converts it to and from a plain int.
    /// </summary>
    private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_gold = 0;

    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt battleSeed = 0;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt bountyXP = 0;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt starsCollected = 0;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat lastCheatTime = 0;
    public int startingGold;
    public int startingGems;

    public int startingElo = 400;

    CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_gems = 0;
    public Sprite foregroundImage;
    public Sprite backgroundImage;
    public Image battleImage;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt nextColiMission = 0;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt forfeitCount = 0;
    CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_elo = 0;
    /// <summary>
    /// This exposes the raw rating backing field, which SetEloBest compares against the best rating
    /// and may raise to the 400 floor.
    /// </summary>
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt eloScore { get { return m_elo; } set { m_elo = value; } }
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt newElo = -1; //used for shipyard leaderboards (level screen only)
    CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_eloBest = 0;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt tourneyElo = 0;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt tourneyBattlesLeft = 0;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt coliseumScore = 0;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt coliseumBattlesLeft = 0;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt coliseumWins = 0;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt dailyBonusDays = 0;
    public bool fixedDefense = false; //if true will use same CPU shuffle pattern every battle
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt inTourneyID = 0;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt tourneyCacheMisses = 0;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt maxDeckSlots = 2;



    public TextMeshProUGUI goldText;
    public TextMeshProUGUI gemsText;
    public int energy = 10;
    public int maxEnergy = 10;
    /// <summary>
    /// Time.time of the last tick, in seconds since startup. energyTickDateTime holds the same
    /// moment as wall-clock time for saving.
    /// </summary>
    float lastEnergyTick;
    /// <summary>
    /// This is the handle of the newest coroutine in the energy tick chain. EnergyTick overwrites
    /// it on each tick, so RestartEnergyTick always stops the live link.
    /// </summary>
    Coroutine energyTickRoutine;
    public int energyUpdateSeconds = 15;
    public DateTime energyTickDateTime;
    public DateTime lastSaveTime;
    public float damagedSoundVolume = 0.5f;
    public DateTime lastDailyBonusTime;
    public bool isPlayer = true;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt coliseumRank = 0;
    public Collection collection;
    public DateTime storeTickDateTime;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt storePackSeed;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt nextStorePackSeed;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt[] nextPackSeed;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt[] nextChestSeeds;
    public bool[] storeCardsPurchased;
    public AudioClip damagedSound;
    public int lastDamageAmount;
    public Special lastDamagedBy;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt basicPacksPurchased = 0;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt gemPacksPurchased = 0;

    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt totalGoldGained = 0;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt totalGemsGained = 0;

    /// <summary>
    /// The attribute lets data serialized under the old public field name load into this private
    /// field.
    /// </summary>
    [FormerlySerializedAs("totalGemsEarned")]
    CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_totalGemsEarned = 0;

    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt totalGoldSpent = 0;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt totalGemsSpent = 0;

    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt cardsGained = 0;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt cheatCatches = 0;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt cheatMemCatches = 0;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt cheatSpeedCatches = 0;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt botCatches = 0;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt gemsFromItems = 0;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt gemsFromPurchases = 0;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt gemsFromLevels = 0;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt gemsFromGauntlet = 0;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt gemsFromMails = 0;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt gemsFromOther = 0;

    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt goldFromMissions = 0;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt goldFromChests = 0;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt goldFromItems = 0;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt goldFromRevenge = 0;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt goldFromArena = 0;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt goldFromCrews = 0;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt goldFromGauntlet = 0;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt goldFromMails = 0;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt goldFromOther = 0;

    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt sessionCount = 0;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt spentKreds = 0;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt spentCash = 0;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt xpFromSacs = 0;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt goldFromSacs = 0;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt gemsFromRefunds = 0;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt battleCount = 0; //missions played

    public RewardTable[] currentChests; //array of chests currently in progress

    /// <summary>
    /// The number of chest slots the player may fill, up to maxChestSpots. ClearChests keeps it at
    /// 4 or more.
    /// </summary>
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt chestSpotsUnlocked = 4;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt arenaChestWins = 0;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt arenaChestSeed = 0;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt timeToEpic = 0;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt timeToLegendary = 0;
    public DateTime[] chestUnlockTimes;


    public bool newChestsAdded = false;
    public int lastChestIndex = 0;
    public int packReminderThreshhold = 2000;
    public DateTime nextArenaChest;
    public DateTime gameStartTime;
    public bool rateAppShown = false;

    /// <summary>
    /// This is static, so every Player shares it. ClearChests sizes both chest arrays from it, and
    /// the chest loops walk that full length.
    /// </summary>
    public static CodeStage.AntiCheat.ObscuredTypes.ObscuredInt maxChestSpots = 8;
    public List<int> introHelpShown;
    public List<int> triggeredHelpShown;

    //
    // CROWN DEFENSE / OFFENSE
    //
    // this lets the client determine when it's time to ask the server to recalc scores, since they're no longer automatic
    public DateTime prevDefTimestamp;
    public DateTime prevOffTimestamp;

    public DateTime defTimestamp;
    public DateTime offTimestamp;

    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt defBattlesRemaining = 0;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt defCrewSortSeed = 0;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt nextDefCrewIndex = 0;

    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt offBattlesRemaining = 0;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt offCrewSortSeed = 0;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt nextOffCrewIndex = 0;
    public DateTime crewJoinedTimestamp;

    public CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat crewGoldBonus = 0.0f;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt awardOffChest = 0;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt awardDefChest = 0;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt crewHonor = 0;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt defGlowsRemaining = 0;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt offGlowsRemaining = 0;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt freePremiumHero = 0;

    //
    // DECK STUFF
    //
    public Deck deck;
    public List<Deck> deckSlots;
    public List<HeroData> heroSlots;
    public Deck draftDeck;
    public HeroData draftHero;
    public Deck newDeckPrefab;
    public int selectedDeck = 0; //the deck that is currently loaded and editing

    //
    // SHIP RUN STUFF
    //
    public bool coliseumInProgress;
    public DateTime coliseumStartTime;

    /// <summary>
    /// This records a new best rating and writes the best minus 400 to metrics. For example, a
    /// rating of 520 over a best of 480 sets the best to 520 and writes 120.
    /// </summary>
    public void SetEloBest()
    {
        if (m_elo > m_eloBest)
        {
            m_eloBest = m_elo;
            MetricsManager.Write(MetricsManager.StatType.MOST_CROWNS, (int) m_eloBest - 400);

        }
        else
        {
            // The 400 floor is applied only when no new best was set. A call that raises the best
            // leaves the current rating unclamped.
            if (m_elo < 400) { m_elo = 400; }
        }
      

    }

    public int eloBest
    {
        get { return m_eloBest; }
        set { m_eloBest = value;
            
            
            
            
        }

    }

    /// <summary>
    /// Setting gold goes through accounting: the change goes to ChallengeManager, the gained or
    /// spent totals and metrics are updated, and the on-screen counter animates. SetGold skips all
    /// of that.
    /// </summary>
    public int gold
    {
        get
        {
            return m_gold;
        }

        set
        {

            // For example, going from 100 to 70 makes diff -30, so totalGoldSpent grows by 30. A
            // diff of 0 falls into the spent branch and only rewrites the unchanged total.
            int diff = value - m_gold;

            ChallengeManager.instance.GainedGold(diff);

            if (diff > 0)
            {
                totalGoldGained += diff;
                MetricsManager.Write(MetricsManager.StatType.GAINED_GOLD, totalGoldGained);
            }
            else
            {
                totalGoldSpent -= diff;
                MetricsManager.Write(MetricsManager.StatType.SPENT_GOLD, totalGoldSpent);
            }
            m_gold = value;

            if (goldText)
            {
                goldText.GetComponent<TextCounterActive>().value = m_gold;
            }

        }
    }

    /// <summary>
    /// This sets gold without touching challenges, totals or metrics. It writes the text directly
    /// instead of driving the TextCounterActive counter.
    /// </summary>
    public void SetGold(int toAmount)
    {
        m_gold = toAmount;
        if (goldText)
        {
            goldText.text = toAmount.ToString();
        }
    }


    /// <summary>
    /// This sets gems without accounting, clamping negative values to 0.
    /// </summary>
    public void SetGems(int toAmount)
    {
        m_gems = toAmount;
        if (m_gems < 0) { m_gems = 0; }
    }

    /// <summary>
    /// This mirrors gold accounting without the ChallengeManager call. The spent total is based on
    /// the requested value, before it is clamped at zero.
    /// </summary>
    public int gems
    {
        get
        {
            return m_gems;
        }

        set
        {

            int diff = value - m_gems;

            if (diff > 0)
            {
                totalGemsGained += diff;
                MetricsManager.Write(MetricsManager.StatType.GAINED_GEM, totalGemsGained);
            }
            else
            {
                totalGemsSpent -= diff;
                MetricsManager.Write(MetricsManager.StatType.SPENT_GEM, totalGemsSpent);
            }

            m_gems = value;

            // For example, if 10 gems are held and the setter is given -5, the spent total grows
            // by 15 but the balance stops at 0.
            if (m_gems < 0) { m_gems = 0; }

            if (gemsText)
            {
                gemsText.GetComponent<TextCounterActive>().value = m_gems;
            }



        }
    }

    /// <summary>
    /// Every assignment also writes the new running total to metrics under TOTAL_GEMS_EARNED.
    /// </summary>
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt totalGemsEarned
    {
        get { return m_totalGemsEarned; }
        set
        {
            m_totalGemsEarned = value;
            MetricsManager.Write(MetricsManager.StatType.TOTAL_GEMS_EARNED, m_totalGemsEarned);
        }
    }

    // Use this for initialization
    void Awake()
    {
        // Registration happens first so code that runs later can find this object through the
        // statics.
        if (isPlayer)
        {
            instance = this;
        }
        else
        {
            opponentInstance = this;
        }

        // ClearChests runs before any save data loads, so the chest arrays always exist and have
        // maxChestSpots entries.
        ClearChests();

        if (m_selectedHero)
        {
            // Instantiate makes a separate object, so the assigned original is left as it was.
            m_selectedHero = (HeroData)Instantiate(m_selectedHero);
            m_selectedHero.transform.SetParent(transform);
        }
        introHelpShown = new List<int>();
        triggeredHelpShown = new List<int>();
    }

    // Stops the running tick chain, if any, before starting one, so only one chain ticks.
    void RestartEnergyTick(float delay)
    {
        if (energyTickRoutine != null)
        {
            StopCoroutine(energyTickRoutine);
        }
        energyTickRoutine = StartCoroutine(EnergyTick(delay));
    }

    /// <summary>
    /// Each link waits its delay, stamps the tick in both time bases, and adds one energy unless
    /// energy is at the maximum. It then starts the next link with the full interval.
    /// </summary>
    IEnumerator EnergyTick(float delay)
    {
        yield return new WaitForSeconds(delay);
        energyTickDateTime = SystemTime.Now;
        lastEnergyTick = Time.time;
        MyUtils.Log("energy tick datetime = " + lastEnergyTick);
        if (energy < maxEnergy)
        {
            energy += 1;
        }

        // Each link starts the next, so the chain runs until RestartEnergyTick stops it or the
        // object is disabled.
        energyTickRoutine = StartCoroutine(EnergyTick(energyUpdateSeconds));
    }

    /// <summary>
    /// For example, with a 15-second interval and 4.2 seconds since the last tick, 10.8 is
    /// truncated to 10.
    /// </summary>
    public int EnergyNumSecondsRemaining()
    {
        return (int) (energyUpdateSeconds - (Time.time - lastEnergyTick));
    }

    /// <summary>
    /// This field is shared across calls. Damage sets it, and DamageEffect reads it after its delay
    /// to decide whether to show the doubled-damage tag.
    /// </summary>
    bool battleDrums = false;
    public void Damage(int amount, float effectDelay, bool instant, Special damagedBy)
    {
        battleDrums = false;
        
        // Index 0 of GamePlayer's battleDrums counters belongs to the local player and index 1 to
        // the opponent. Any positive count doubles the hit.
        if (isPlayer && GamePlayer.instance.battleDrums[0] > 0)
        {
            battleDrums = true;
        }
        else if (!isPlayer && GamePlayer.instance.battleDrums[1] > 0)
        {
            battleDrums = true;
        }

        if (battleDrums) { amount *= 2; }
        

        // These are stored before the OnDamaged messages go out, and health is reduced by
        // lastDamageAmount afterwards. A receiver that changes that field changes the damage
        // actually taken.
        lastDamageAmount = amount;
        lastDamagedBy = damagedBy;
        //check for yellow fervor
        for (int i = 0; i < selectedHero.heroSpecials.Count; i++)
        {
            selectedHero.heroSpecials[i].SendMessage("OnDamaged", null, SendMessageOptions.DontRequireReceiver);
        }
        for (int i = 0; i < deck.allEqSpecials.Count; i++)
        {
            deck.allEqSpecials[i].SendMessage("OnDamaged", null, SendMessageOptions.DontRequireReceiver);
        }

        // The instant path changes health only. The delayed path also shows the bubble, sound,
        // flash and first-hit help.
        if (instant)
        {
            health -= lastDamageAmount;
        }
        else
        {
            StartCoroutine(DamageEffect(effectDelay, lastDamageAmount));
        }
    }

    /// <summary>
    /// Without overHeal, healing only fills up to maxHealth and does nothing at or above it. Either
    /// way health is then capped at 99 for display.
    /// </summary>
    public void Heal(int amount, float effectDelay, bool instant, bool overHeal)
    {
        if (instant)
        {
             if (overHeal)
            {
                health += amount;
            }
            else
            {
                // For example, with maxHealth 30, health 27 and amount 5, maxGain is 3, so health
                // becomes 30.
                if (health < maxHealth)
                {
                    //clamp the heal if it goes overboard
                    int maxGain = maxHealth - health;
                    if (amount > maxGain)
                    {
                        amount = maxGain;
                    } 
                    health += amount;
                }
            }
            //cap aesthetics
            if (health > 99)
            {
                health = 99;
            }
        }
        else
        {
            StartCoroutine(HealEffect(effectDelay, amount, overHeal));
        }
    }
    /// <summary>
    /// After the delay this subtracts the amount and then shows feedback: a red bubble, the damaged
    /// sound, a red flash on battleImage and, for the local player, the first-hit help.
    /// </summary>
    IEnumerator DamageEffect(float delay, int amount)
    {
        yield return new WaitForSeconds(delay);
        health -= amount;

        GameObject bubble = Factory.MakeObject("BubbleText");
        bubble.transform.SetParent(Factory.instance.canvasEffects, false);

        Vector2 fudgeOffset = Vector2.zero;
        //move the bubble to the middle of the hit area, between play and opponent
        if (GamePlayer.instance)
        {

            // The local player's bubble goes to p2Info's hit marker and the opponent's to
            // p1Info's. GetEffectPos and GetHeroImage use the same pairing.
            if (isPlayer)
            {
                bubble.transform.position = GamePlayer.instance.p2Info.hitTextLocation.transform.position;
            }
            else
            {
                bubble.transform.position = GamePlayer.instance.p1Info.hitTextLocation.transform.position;
            }

            RectTransform bp = (RectTransform)bubble.transform;

            Vector2 aPos = bp.anchoredPosition;
            // This shifts the bubble right by half its own width in anchored coordinates, starting
            // from the marker position.
            fudgeOffset.x = bp.rect.width / 2;
            aPos += fudgeOffset;

                bp.anchoredPosition = aPos;
            

        }

        bubble.GetComponent<BubbleNew>().text.text = "<color=red><sprite=7>-" + amount.ToString();
        SoundPlayer.instance.Play(damagedSound, damagedSoundVolume);
        if (battleDrums)
        {
            bubble.GetComponent<BubbleNew>().text.text += "\n<color=white>x2!</color>";
        }

        if (battleImage)
        {
            
            // With DOTween's From(), the image starts red and tweens back to its current color
            // over 0.35 seconds.
            battleImage.DOColor(Color.red, 0.35f).From();
        }
        //tooltip stuff
        if (isPlayer)
        {
            TriggeredHelp.instance.ShowHelp((int)TriggeredHelp.helps.FIRST_HIT);
        }
    }


    /// <summary>
    /// This is the position of the foreground image in the same info panel that DamageEffect
    /// targets for this side.
    /// </summary>
    public Vector3 GetEffectPos()
    {
        Vector3 pos;

        if (isPlayer)
        {
            pos = GamePlayer.instance.p2Info.foregroundImage.transform.position;
        }
        else
        {
            pos = GamePlayer.instance.p1Info.foregroundImage.transform.position;
        }

        return pos;
    }

    public Image GetHeroImage()
    {
        if (isPlayer)
        {
            return GamePlayer.instance.p2Info.foregroundImage;
        }
        else
        {
            return GamePlayer.instance.p1Info.foregroundImage;
        }
    }

    /// <summary>
    /// This applies the same clamping and cap as the instant path in Heal, after the delay. It then
    /// shows a green bubble at this side's health slider with the amount after clamping.
    /// </summary>
    IEnumerator HealEffect(float delay, int amount, bool overHeal)
    {
        yield return new WaitForSeconds(delay);
        if (overHeal)
        {
            health += amount;
        }
        else
        {
            if (health < maxHealth)
            {
                //clamp the heal if it goes overboard
                int maxGain = maxHealth - health;
                if (amount > maxGain)
                {
                    amount = maxGain;
                }
                health += amount;
            }
        }
        //cap aesthetics
        if (health > 99)
        {
            health = 99;
        }
        GameObject bubble = Factory.MakeObject("BubbleText");
        bubble.transform.SetParent(Factory.instance.canvasEffects, false);
        if (isPlayer)
        {
            
            bubble.transform.position = GamePlayer.instance.p2Info.healthSlider.transform.position;
        }
        else
        {
            bubble.transform.position = GamePlayer.instance.p1Info.healthSlider.transform.position;
        }

        bubble.GetComponent<BubbleNew>().text.text = "<color=green><sprite=7>+" + amount.ToString();
    }

    /// <summary>
    /// The argument is a DateTime serialized with ToBinary and stored as a decimal string. It is
    /// parsed back, and whole tick intervals since then become energy.
    /// </summary>
    public void CalcEnergyGain(string lastEnergyDt)
    {
        int newEnergy = 0;

        long tempLong = Convert.ToInt64(lastEnergyDt);
        energyTickDateTime = DateTime.FromBinary(tempLong);
        DateTime oldTime = SystemTime.Now;
        TimeSpan diffTs = oldTime.Subtract(energyTickDateTime);

        double diffDouble = diffTs.TotalSeconds;

        // For example, 50 seconds elapsed with a 15-second interval gives 3 energy, and the
        // leftover computed below is 5 seconds.
        newEnergy = (int)(diffDouble / energyUpdateSeconds);

        // Energy already at or above the maximum is left alone, so a stored value above maxEnergy
        // is not lowered here.
        if (energy < maxEnergy)
        {
            energy += newEnergy;
            if (energy > maxEnergy)
            {
                energy = maxEnergy;
            }
        }
        //find the left over time that the last energy bar has progressed
        //this is a hack to avoid floating point type mismatch issues
        float leftOverSeconds = (float)(diffDouble - (newEnergy * energyUpdateSeconds));
        // This replaces any running tick chain with one whose first delay is the leftover seconds.
        // After that each link waits energyUpdateSeconds.
        RestartEnergyTick(leftOverSeconds);
        MyUtils.Log("last energy tick time = " + energyTickDateTime + " seconds elapsed = " + diffDouble + " energy gain = " + newEnergy + " remainder secs = " + leftOverSeconds);
    }

    /// <summary>
    /// This resets this object to a fresh profile. Gold and gems are written to the backing fields,
    /// so no challenge, total or metric updates fire.
    /// </summary>
    public void NewPlayer()
    {
        m_gold = startingGold;
        m_gems = startingGems;
        chestSpotsUnlocked = 4;

        timeToEpic = (CodeStage.AntiCheat.ObscuredTypes.ObscuredInt)UnityEngine.Random.Range(@global.startingMinTimeToEpic, @global.startingMaxTimeToEpic);
        timeToLegendary = (CodeStage.AntiCheat.ObscuredTypes.ObscuredInt)UnityEngine.Random.Range(@global.startingMinTimeToLegendary, @global.startingMaxTimeToLegendary);
        ClearChests();

        // This must be set before InitDecks, which creates one deck per slot from it.
        maxDeckSlots = 2;
        InitDecks();
        coliseumScore = 0;
        m_elo = startingElo;
        m_eloBest = startingElo;

        nextPackSeed = new  CodeStage.AntiCheat.ObscuredTypes.ObscuredInt[@global.maxPackIDs];
        for (int i = 0; i < @global.maxPackIDs; i++)
        {
            nextPackSeed[i] = MyUtils.GetSeed();
        }

        // The seed array is sized from chestSpotsUnlocked, which is 4 here, not from
        // maxChestSpots. FindChestSeed handles chest indices beyond its length.
        nextChestSeeds = new CodeStage.AntiCheat.ObscuredTypes.ObscuredInt[chestSpotsUnlocked];
        for (int i = 0; i < chestSpotsUnlocked; i++)
        {
            nextChestSeeds[i] = MyUtils.GetSeed();
        }

        energyTickDateTime = SystemTime.Now;
        coliseumStartTime = new DateTime(1970, 1, 1);

        
        RestartEnergyTick(energyUpdateSeconds);
        collection.NewPlayer();
        GlobalSetup.instance.weatherType = MissionWeather.weatherTypes.CLEAR;
        // From this line on, fields are written through the static instance, so on an opponent
        // object they change the local player, not this one.
        instance.lastDailyBonusTime = SystemTime.Now;

        // Three card backs exist, and only index 0 starts unlocked.
        cardBackUnlocked = new bool[3];
          for (int i = 1; i < 3; i++)
        {
            instance.cardBackUnlocked[i] = false;
        }
        instance.cardBackUnlocked[0] = true;

        instance.gameStartTime = SystemTime.Now;
    }

    /// <summary>
    /// This reallocates both chest arrays, which drops any chests held, and sets each unlock time
    /// to year 1. It leaves chestSpotsUnlocked alone unless it is below 4.
    /// </summary>
    public void ClearChests()
    {
        currentChests = new RewardTable[(int)maxChestSpots];
        chestUnlockTimes = new DateTime[(int)maxChestSpots];
        for (int i = 0; i < (int)maxChestSpots; i++)
        {
            chestUnlockTimes[i] = new DateTime(1, 1, 1);
        }
        //this should already be the case
        if (chestSpotsUnlocked < 4)
        {
            chestSpotsUnlocked = 4;
        }
    }

    /// <summary>
    /// Each cheat counter method adds to its own tally and to the shared cheatCatches total. Each
    /// also writes a value of 1 under the CHEATED metric.
    /// </summary>
    public void IncrementCheatMemoryCatches()
    {
        cheatMemCatches++;
        cheatCatches++;
        MetricsManager.Write(MetricsManager.StatType.CHEATED, 1);
    }

    public void IncrementCheatSpeedCatches()
    {
        cheatSpeedCatches++;
        cheatCatches++;
        MetricsManager.Write(MetricsManager.StatType.CHEATED, 1);
    }

    public void IncrementCheatAdminCatches()
    {
        cheatCatches++;
        MetricsManager.Write(MetricsManager.StatType.CHEATED, 1);
    }

    /// <summary>
    /// This counts occupied slots across all maxChestSpots entries and compares that with the
    /// unlocked count. For example, with 4 unlocked and 4 filled it returns false.
    /// </summary>
    public bool HasRoomForChest()
    {
        int filledChests = 0;
        for (int i = 0; i < (int) maxChestSpots; i++)
        {
            if (currentChests[i] != null)
            {
                filledChests++;
            }
        }
        if (filledChests < chestSpotsUnlocked)
        {
            return true;
        }
        else
        {
            return false;
        }

    }

    //iterates the player's chests, returns the chest if it's any time available to open
    public RewardTable.chestTypes ChestReadyToOpen()
    {
        // Slots are checked in index order, and the first chest whose elapsed time since its start
        // time reaches openSeconds wins. For example, openSeconds 3600 with 3700 seconds elapsed
        // gives timeLeft -100, so that chest is ready.
        DateTime endTime = SystemTime.Now;
        for (int i = 0; i < (int) maxChestSpots; i++)
        {
            if (currentChests[i] != null)
            {
                TimeSpan diffTs = endTime.Subtract(chestUnlockTimes[i]);
                double timeLeft = currentChests[i].openSeconds - diffTs.TotalSeconds;
                if (timeLeft <= 0)
                {
                    return currentChests[i].chestType;
                }
            }
        }
        return RewardTable.chestTypes.NONE;
    }

    /// <summary>
    /// The chest goes into the first empty slot and its start time is stamped now. When every slot
    /// is full, the chest is dropped without notice.
    /// </summary>
    public void AddChest(RewardTable chest)
    {
        for (int i = 0; i < (int) maxChestSpots; i++)
        {
            if (currentChests[i] == null)
            {
                currentChests[i] = chest;
                chestUnlockTimes[i] = SystemTime.Now;
                MyUtils.Log("*** chest added - start time is set to " + chestUnlockTimes[i]);
                // Only chests with a timer raise newChestsAdded. Chests that open immediately
                // still take a slot and update lastChestIndex.
                if (chest.openSeconds > 0)
                {
                    newChestsAdded = true;
                }
                lastChestIndex = i;
                break;
            }
        }
    }

    /// <summary>
    /// This rebuilds both lists with maxDeckSlots entries each, so decks and heroes stay
    /// index-aligned. Every hero slot starts with the static player's selected hero.
    /// </summary>
    public void InitDecks()
    {

        deckSlots = new List<Deck>();
        heroSlots = new List<HeroData>();

        for (int i = 0; i < maxDeckSlots; i++)
        {
            Deck newDeck = Instantiate(newDeckPrefab);
            newDeck.name = "deck" + i;
            newDeck.transform.SetParent(transform, false);
            deckSlots.Add(newDeck);
            heroSlots.Add(instance.selectedHero);
        }

    }

    public void InitDraftDeck()
    {
        draftDeck = Instantiate(newDeckPrefab);
        draftDeck.transform.SetParent(transform);
        draftDeck.name = "Draft Deck";
    }

    public void AddDeckSlot()
    {
        Deck newDeck = Instantiate(newDeckPrefab);
        // The deck is named before the count is incremented, so with 2 slots the new deck is
        // "deck2", continuing the naming InitDecks began.
        newDeck.name = "deck" + maxDeckSlots;
        maxDeckSlots++;
        newDeck.transform.SetParent(transform, false);
        deckSlots.Add(newDeck);
        heroSlots.Add(instance.selectedHero);
    }

    /// <summary>
    /// This copies a saved slot into the working deck and records it in selectedDeck, which
    /// SaveDeck later writes back to. slotID must be a valid index into both lists.
    /// </summary>
    public void LoadDeck(int slotID)
    {
        MyUtils.Log("loading deck # " + slotID + " deckname = " + deckSlots[slotID].deckName);
        
        // The hero is set through the backing field, so the selectedHero setter's image check and
        // army trim do not run here.
        m_selectedHero = heroSlots[slotID];
        if (m_selectedHero == null)
        {
            // An empty hero slot takes slot 0's hero, and that choice is stored into the slot.
            heroSlots[slotID] = heroSlots[0];
            m_selectedHero = heroSlots[slotID];
        }
        // The working deck is cleared before copying, and its name and both equipment slots are
        // assigned explicitly after the copy.
        deck.Clear();
        deck.Copy(deckSlots[slotID]);
        
        deck.deckName = deckSlots[slotID].deckName;
        deck.eq1 = deckSlots[slotID].eq1;
        deck.eq2 = deckSlots[slotID].eq2;
        selectedDeck = slotID;
    }

    /// <summary>
    /// This copies the slot named by selectedDeck into the working deck without clearing it or
    /// touching the hero or equipment.
    /// </summary>
    public void LoadActiveDeck()
    {
        MyUtils.Log("loading active deck");
        deck.Copy(deckSlots[selectedDeck]);
    }

    public void LoadDraftDeck()
    {
        MyUtils.Log("loading draft deck");
        deck.Copy(draftDeck);
    }

    /// <summary>
    /// This is the reverse of LoadDeck: it overwrites the slot at selectedDeck with the working
    /// deck and the current hero.
    /// </summary>
    public void SaveDeck()
    {
        //keep track of which hero is with which deck
        heroSlots[selectedDeck] = m_selectedHero;

        deckSlots[selectedDeck].Clear();
        deckSlots[selectedDeck].Copy(deck);
    }

    /// <summary>
    /// Chests are matched by reference against the slot array. The matching slot's stored seed is
    /// handed out and then replaced, so the next chest in that slot gets a different one.
    /// </summary>
    public int FindChestSeed(RewardTable chest)
    {
        //search the array of chests for the one that matches the input
        for (int i = 0; i < currentChests.Length; i++)
        {
            // nextChestSeeds can be shorter than currentChests because NewPlayer sizes it from the
            // unlocked count. A slot past its end falls through to a fresh seed.
            if (currentChests[i] == chest && nextChestSeeds.Length > i)
            {
                //return the chest seed that is assigned to that index
                int currSeed = nextChestSeeds[i];
                nextChestSeeds[i] = MyUtils.GetSeed();
                return currSeed;
            }
        }
        return MyUtils.GetSeed();
    }

    //e.g. if player switches to a new skin that has less cards than allowed, will remove any cards that don't meet the requirement
    public void ValidateDecks()
    {
        // Null slots are skipped. Each remaining deck is checked against the collection.
        for (int i = 0; i < deckSlots.Count; i++)
        {
            if (deckSlots[i] != null)
            {
                deckSlots[i].Validate(collection);
            }
        }
    }

    /// <summary>
    /// While the current time is before videoGoldBonusTime, this gives a 25% bonus, truncated. For
    /// example, 150 base gold gives 37.
    /// </summary>
    public int GetVideoGoldBonus(int baseGold)
    {
        if (SystemTime.Now < videoGoldBonusTime)
        {
            return (int)(baseGold * 0.25f);
        }
        return 0;
    }

    /// <summary>
    /// While the current time is before videoXPBonusTime, this gives a 50% bonus, truncated. For
    /// example, 75 base XP gives 37.
    /// </summary>
    public int GetVideoXPBonus(int baseXP)
    {
        if (SystemTime.Now < videoXPBonusTime)
        {
            return (int)(baseXP * 0.5f);
        }
        return 0;
    }

    public DateTime videoGoldBonusTime;
    public DateTime videoXPBonusTime;

    public bool[] cardBackUnlocked;

    /// <summary>
    /// The working deck is notified before the selected hero, so both need to be set.
    /// </summary>
    public void NotifySpecials(string notif)
    {
        deck.NotifySpecials(notif);
        selectedHero.NotifySpecials(notif);
    }

    /// <summary>
    /// The hero is checked first, then the working deck. A match in either returns true.
    /// </summary>
    public bool HasSpecial(string specialName)
    {
        if (selectedHero.HasSpecial(specialName)) { return true; }
        if (deck.HasSpecial(specialName)) { return true; }
       
        return false;
    }
}
