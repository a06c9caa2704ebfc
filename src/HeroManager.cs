/*
 * Builds and keeps the hero catalogue: Setup loads every prefab under the Heroes resources folder,
 * clones the player heroes into runtime objects under this transform, and indexes all heroes by
 * heroName in a dictionary and in a list kept in load order. Setup must run before the other
 * methods, since both collections are null until then, and it reports its finish to Persistent.
 * The other methods save and load hero progress in PlayerPrefs, apply server values, filter the
 * list and pick heroes to unlock from stars or Elo score.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class HeroManager : MonoBehaviour
{
    public static HeroManager instance;

    public Dictionary<string, HeroData> heroes;

    public List<HeroData> heroList;

    void Awake()
    {
        instance = this;
    }

    public void Setup()
    {
        // Read hero objects in and build dictionary
        heroes = new Dictionary<string, HeroData>();

        heroList = new List<HeroData>();

        MyUtils.Log("**** Loading Heroes");
        Object[] heroFiles = Resources.LoadAll("Heroes");
        foreach (Object file in heroFiles)
        {
            GameObject obj = (GameObject)file;

            // create a hero data object from prefab
            HeroData hero = obj.GetComponent<HeroData>();
            // Only player heroes are cloned, so their level, XP and unlock state change on the
            // copy and not on the prefab asset; other heroes are stored as the prefab's own
            // component.
            if (hero.playerHero)
            {
                GameObject instance = (GameObject)Instantiate(file);
                instance.transform.SetParent(transform);
                hero = instance.GetComponent<HeroData>();
                hero.level = hero.startingLevel;
            }
            // Add throws on a repeated heroName, which stops Setup before LoadStepFinished is
            // reached.
            heroes.Add(hero.heroName, hero);
            heroList.Add(hero);
        }
        Persistent.instance.LoadStepFinished();
    }

    public void SaveLocalData()
    {
        MyUtils.Log("Saving local hero data");
        // Only unlocked heroes are written; keys join player and hero name, e.g. player p1 and
        // hero h1 give p1_H_h1_Name and p1_H_h1_XP, so data saved under one player name is not
        // found under another.
        for (int i = 0; i < heroList.Count; i++)
        {
            HeroData hero = heroList[i];
            if (hero.unlocked)
            {
                string debugName = Player.instance.playerName + "_H_" + hero.heroName;
                PlayerPrefs.SetString(debugName + "_Name", hero.heroName);
                PlayerPrefs.SetInt(debugName + "_XP", hero.xp);
            }
        }
    }

    public void LoadLocalData()
    {
        MyUtils.Log("Loading local hero data");
        for (int i = 0; i < heroList.Count; i++)
        {
            HeroData hero = heroList[i];
            string debugName = Player.instance.playerName + "_H_" + hero.heroName;
            // Checks the _Name key, which SaveLocalData writes along with the _XP key.
            if (PlayerPrefs.HasKey(debugName + "_Name"))
            {
                // hero has been unlocked
                int xp = PlayerPrefs.GetInt(debugName + "_XP");
                string heroName = PlayerPrefs.GetString(debugName + "_Name");
                MyUtils.Log("Loading hero " + hero.heroName + " xp = " + xp);
                // displayName takes the stored heroName, so after loading it equals the hero's key
                // name.
                hero.displayName = heroName;
                hero.xp = xp;
                hero.unlocked = true;
            }
        }
    }

    public void HeroLoaded(string heroName, int xp, bool refunded)
    {
        if (heroes.ContainsKey(heroName))
        {
            HeroData hero = heroes[heroName];
            // Server values are applied to player heroes only; other known heroes are ignored
            // without a message.
            if (hero.playerHero)
            {
                hero.unlocked = true;
                hero.xp = xp;
                hero.refunded = refunded;
            }
        }
        else
        {
            MyUtils.LogError("unknown hero encountered - " + heroName);
        }
    }

    public List<HeroData> GetStartingHeroes()
    {
        List<HeroData> starting = new List<HeroData>();

        foreach (HeroData hero in heroList)
        {
            if (hero.startingHero)
            {
                starting.Add(hero);
                hero.CheckImages();
            }
        }

        return starting;
    }

    public List<HeroData> GetUnlockedHeroes()
    {
        List<HeroData> unlocked = new List<HeroData>();

        foreach (HeroData hero in heroList)
        {
            if (hero.unlocked)
            {
                unlocked.Add(hero);
            }
        }

        return unlocked;
    }

    public List<HeroData> GetPlayerHeroes()
    {
        List<HeroData> player = new List<HeroData>();

        foreach (HeroData hero in heroList)
        {
            if (hero.playerHero)
            {
                player.Add(hero);
            }
        }

        return player;
    }

    public HeroData GetDefaultHero()
    {
        // Picks the first hero in load order that is unlocked and not refunded; null if there is
        // none.
        foreach (HeroData hero in heroList)
        {
            if (hero.unlocked && !hero.refunded)
            {
                return hero;
            }
        }
        // something off here
        return null;
    }

    public int GetMaxHeroLevel()
    {
        // Returns 0 when no hero is unlocked.
        int max = 0;
        foreach (HeroData hero in heroList)
        {
            if (hero.unlocked)
            {
                if (hero.level > max) max = hero.level;
            }

        }
        return max;
    }

    public void UnlockHero(HeroData hero)
    {
        hero.unlocked = true;
        // The metric is written on every call, even for a hero that was already unlocked.
        MetricsManager.Write(MetricsManager.StatType.HERO_UNLOCKED, 1);
    }

    public void UnlockAllHeroes()
    {
        for (int i = 0; i < heroList.Count; i++)
        {
            if (heroList[i].playerHero) heroList[i].unlocked = true;
        }

    }

    public HeroData GetHero(string heroName, bool displayName = false)
    {
        // The display-name search scans the list and falls through to the warning and null when
        // nothing matches; an empty key name also ends there.
        if (displayName)
        {
            for (int i=0; i<heroList.Count; i++)
            {
                if (heroList[i].displayName == heroName) return heroList[i];
            }
        } else if(heroName!=string.Empty)
        {
            HeroData hero;
            // If the fallback key is also missing, the indexer throws KeyNotFoundException.
            if(heroes.ContainsKey(heroName))
            {
                hero = heroes[heroName];
            }
            else
            {
                // uh-oh - problem with Laertes due to rebrand
                hero = heroes["Laertes"];
            }
            hero.CheckImages();
            return hero;
        }

        MyUtils.LogWarning("Unable to find hero " + heroName);
        return null;
    }

    public HeroData MakeHero(string heroName)
    {
        HeroData prefab = GetHero(heroName);
        // Clones whatever GetHero returns, so for a player hero the copy carries its current
        // runtime level and XP; the clone is then activated.
        HeroData hero = Instantiate<HeroData>(prefab);
        hero.gameObject.SetActive(true);
        return hero;
    }

    public HeroData CheckStarUnlocks()
    {
        // Only an exact match counts: a hero costing 30 stars is returned at 30 stars but not at
        // 31, so it is found only while the count equals its cost.
        int stars = (int) Player.instance.starsCollected;
        for (int i = 0; i < heroList.Count; i++)
        {
            if(heroList[i].playerHero &&
                     heroList[i].unlockType == HeroData.unlockTypes.STARS &&
                     !heroList[i].unlocked &&
                     heroList[i].unlockCost == stars)
            {
                return heroList[i];
            }
        }
        return null;
    }

    public HeroData CheckCrownsUnlocks()
    {
        // The Elo score is offset by 400 first, e.g. a score of 1000 gives 600 and matches any
        // locked crown hero costing up to 600.
        int eloUnlock = (int) Player.instance.eloScore - 400;
        for (int i = 0; i < heroList.Count; i++)
        {
            if (heroList[i].playerHero &&
                     heroList[i].unlockType == HeroData.unlockTypes.CROWNS &&
                     !heroList[i].unlocked &&
                     heroList[i].unlockCost <= eloUnlock)
            {
                return heroList[i];
            }
        }
        return null;
    }

    // Find the next star unlock
    public HeroData CheckNextStarReward()
    {
        HeroData nextUnlock = null;
        int stars = (int) Player.instance.starsCollected;
        for (int i = 0; i < heroList.Count; i++)
        {
            // Keeps the cheapest locked star hero still out of reach; with 20 stars and costs 25
            // and 40 it returns the 25 one, and ties keep the earlier hero. Player-hero status is
            // not checked here.
            if (heroList[i].unlockType == HeroData.unlockTypes.STARS &&
                     !heroList[i].unlocked &&
                     heroList[i].unlockCost > stars )
            {
                if (nextUnlock == null || nextUnlock.unlockCost > heroList[i].unlockCost)
                {
                    nextUnlock = heroList[i];
                }
            }
        }
        return nextUnlock;
    }

    public void CopyHeroNames()
    {
        // named assets by hand - added names as a fail safe
        for (int i=0; i<heroList.Count; i++)
        {
            // Copies the assigned assets' names into the string fields.
            if (heroList[i].heroFG!=null) heroList[i].heroFGName = heroList[i].heroFG.name;
            if (heroList[i].heroBG != null) heroList[i].heroBGName = heroList[i].heroBG.name;
        }
    }

    public void FixStarterHeroLevels()
    {
        for (int i=0; i<heroList.Count; i++)
        {
            // Only locked heroes are raised to @global.minHeroUnlockLevel, so a hero unlocked
            // later starts at least there; unlocked heroes keep their level.
            if(heroList[i].unlocked==false)
            {
                if(heroList[i].level < @global.minHeroUnlockLevel)
                {
                    heroList[i].level = @global.minHeroUnlockLevel;
                }
            }
        }
    }

    public void SetRefundable(string heroName)
    {
        for (int i=0; i<heroList.Count; i++)
        {
            if(heroList[i].heroName==heroName)
            {
                // Only an unlocked hero that has not been refunded becomes refundable.
                if(heroList[i].unlocked == true && heroList[i].refunded==false)
                {
                    heroList[i].refundable = true;
                }
            }
        }
    }
}
