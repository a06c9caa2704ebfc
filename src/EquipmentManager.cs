/*
 * Keeps a cache of equipment definitions loaded from the Resources "Equipment" folder, and the
 * player's owned equipment counts stored in anti-cheat obscured types. Awake sets the static
 * instance and an empty inventory. Setup must run before any lookup, because it creates the
 * definition cache and fills it. Inventory changes add or subtract counts by name, a separate map
 * flags names as new until they are read, and the inventory round-trips through a JSON array of
 * name and count entries.
 */
#region

using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Random = UnityEngine.Random;

#endregion

public class EquipmentManager : MonoBehaviour
{
    #region Members

    public static EquipmentManager instance;

    private Dictionary<string, EquipmentData> equipmentDic;
    public Dictionary<ObscuredString, ObscuredInt> playerEquipment;

    private Dictionary<string, bool> markedNew;

    #endregion

    #region Setup

    private void Awake()
    {
        playerEquipment = new Dictionary<ObscuredString, ObscuredInt>();
        instance = this;
    }


    /// <summary>
    /// Passing false skips the load-step report, so Setup can rebuild the caches outside the
    /// startup sequence; calling it again also clears every new flag.
    /// </summary>
    public void Setup(bool loadstep = true)
    {
        equipmentDic = new Dictionary<string, EquipmentData>();
        markedNew = new Dictionary<string, bool>();

        LoadAllEquipment();

        if (loadstep)
            Persistent.instance.LoadStepFinished();
    }

    #endregion

    #region Equipment Prefabs

    /// <summary>
    /// On a cache miss it loads a single Resources asset by name and caches its EquipmentData; an
    /// unknown name returns null and is not cached, so it is looked up again on each call.
    /// </summary>
    public EquipmentData GetData(string equipmentName)
    {
        //return the cached equipment if it is already loaded
        if (equipmentDic.ContainsKey(equipmentName))
        {
            return equipmentDic[equipmentName];
        }
        //otherwise, load it from Resources
        var resourceObject = Resources.Load("Equipment/" + equipmentName);
        if (resourceObject)
        {
            var newObj = (GameObject) resourceObject;
            newObj.transform.SetParent(transform);
            var newEquip = newObj.GetComponent<EquipmentData>();
            equipmentDic[equipmentName] = newEquip;
            return newEquip;
        }
        return null;
    }

    public void LoadAllEquipment()
    {
        MyUtils.Log("*** Loading Equipment");
        var objects = Resources.LoadAll("Equipment");
        foreach (var resourceObject in objects)
        {
            var newObj = (GameObject) resourceObject;
            if (newObj)
            {
                var newEquip = newObj.GetComponent<EquipmentData>();
                // Keyed by the component's equipmentName rather than the asset name, so two assets
                // sharing an equipmentName make Add throw.
                equipmentDic.Add(newEquip.equipmentName, newEquip);
            }
        }
    }


    /// <summary>
    /// Returns a new instantiated copy of the cached definition.
    /// </summary>
    public EquipmentData Make(string equipmentName)
    {
        var data = GetData(equipmentName);
        if (data)
        {
            var newEquipment = Instantiate(data);
            return newEquipment;
        }
        return null;
    }

    /// <summary>
    /// Empties the cache after destroying each cached object; GetData then reloads definitions one
    /// at a time from Resources.
    /// </summary>
    public void CleanUp()
    {
        foreach (var pair in equipmentDic)
        {
            Destroy(pair.Value.gameObject);
        }
        equipmentDic = new Dictionary<string, EquipmentData>();
    }

    #endregion

    #region Inventory

    /// <summary>
    /// Adds count to an existing entry or creates one, so owning 1 and adding 2 leaves 3. With
    /// markNew the name is flagged again even if its flag was cleared before.
    /// </summary>
    public void AddEquipment(string equipmentName, int count, bool markNew)
    {
        var foundCard = false;
        foreach (var card in playerEquipment)
        {
            if ((ObscuredString) equipmentName == card.Key)
            {
                var newNum = (int) card.Value + count;
                playerEquipment[equipmentName] = newNum;
                foundCard = true;
                break;
            }
        }
        if (!foundCard)
            playerEquipment.Add(equipmentName, count);

        if (markNew)
        {
            if (markedNew.ContainsKey(equipmentName))
            {
                markedNew[equipmentName] = true;
            }
            else
            {
                markedNew.Add(equipmentName, true);
            }
        }
    }

    /// <summary>
    /// With clearFlag the entry is removed, so the next call for that name returns false.
    /// </summary>
    public bool IsNew(string equipmentName, bool clearFlag)
    {
        bool result;
        if (markedNew.ContainsKey(equipmentName))
        {
            result = markedNew[equipmentName];
            if (clearFlag)
                markedNew.Remove(equipmentName);
        }
        else
        {
            result = false;
        }
        return result;
    }

    /// <summary>
    /// Entries are only ever set to true and are removed when cleared, so counting entries gives
    /// the number of names still flagged.
    /// </summary>
    public int NewCount()
    {
        var count = 0;

        foreach (var pair in markedNew)
        {
            count++;
        }
        return count;
    }

    public bool HasEquipment(string equipmentName)
    {
        if (playerEquipment.ContainsKey(equipmentName))
            return true;
        return false;
    }

    /// <summary>
    /// Each entry becomes an object with a name string and a num integer, the shape LoadFromJSON
    /// reads back.
    /// </summary>
    public JSONObject GetSaveData()
    {
        var saveObj = new JSONObject(JSONObject.Type.ARRAY);
        foreach (var item in playerEquipment)
        {
            var thisCard = new JSONObject();
            thisCard.AddField("name", (string) item.Key);
            thisCard.AddField("num", (int) item.Value);
            saveObj.Add(thisCard);
        }
        return saveObj;
    }

    public void LoadFromJSON(JSONObject saveObj)
    {
        playerEquipment = new Dictionary<ObscuredString, ObscuredInt>();
        foreach (var equipment in saveObj.list)
        {
            // Trim strips the quotation marks that ToString leaves around a JSON string value.
            var name = equipment.GetField("name").ToString().Trim('\"');
            var num = (int) equipment.GetField("num").i;
            // A save that lists the same name twice makes Add throw.
            playerEquipment.Add(name, num);
        }
    }

    /// <summary>
    /// Replaces the whole inventory with two of each cached definition.
    /// </summary>
    public void GiveAllEquipment()
    {
        playerEquipment = new Dictionary<ObscuredString, ObscuredInt>();
        foreach (var card in equipmentDic)
        {
            playerEquipment.Add(card.Key, 2);
        }
    }

    /// <summary>
    /// Takes away one copy; at a count of 1 the entry is removed, so HasEquipment then returns
    /// false.
    /// </summary>
    public void RemoveEquipment(EquipmentData equipment)
    {
        if (playerEquipment.ContainsKey(equipment.equipmentName))
        {
            var num = (int) playerEquipment[equipment.equipmentName] - 1;
            if (num > 0)
                playerEquipment[equipment.equipmentName] = num;
            else
                playerEquipment.Remove(equipment.equipmentName);
        }
    }

    #endregion

    public Dictionary<string, EquipmentData> allEquipment
    {
        get { return equipmentDic; }
    }

    /// <summary>
    /// Picks uniformly among definitions of the given rarity whose preferred faction is NEUTRAL or
    /// equals faction; the default MAX accepts any faction. Returns null when nothing matches.
    /// </summary>
    public EquipmentData GetRandom(CardData.cardRarities rarity, CardData.cardColors faction = CardData.cardColors.MAX)
    {
        var possible = new List<EquipmentData>();
        foreach (var data in equipmentDic)
        {
            if (data.Value.rarity == rarity &&
                (data.Value.PreferredFaction == CardData.cardColors.NEUTRAL ||
                 data.Value.PreferredFaction == faction || faction == CardData.cardColors.MAX))
                possible.Add(data.Value);
        }
        if (possible.Count > 0)
        {
            // The int overload excludes the upper bound, so num is always a valid index.
            var num = Random.Range(0, possible.Count);
            MyUtils.Log("faction = " + faction + " equipment = " + possible[num]);
            return possible[num];
        }
        return null;
    }
}
