/*
 * Acts as the single place that creates prefabs, cards, text bubbles and lookups, through static
 * methods that rely on instance. Awake sets instance and allows shiny cards only above quality
 * level 2 and off Android and iPhone. Setup must run before any lookup: it builds name-keyed
 * dictionaries for prefabs and materials, loads every CardData under Resources/Cards, creates the
 * canvas containers, and reports to Persistent that its load step is done. MakeCard gives each
 * card its own CardData copy, so changes made during play never touch the shared masters.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Factory : MonoBehaviour
{
	public static Factory instance;

	public Card cardPrefab;
	public Card shinyCardPrefab;
	public Transform cardContainer;
	public Transform textContainer;
	public Transform canvasEffects;
	public Transform worldEffects;
	public GameObject[] prefabs;
	public List<CardData> cardDatas;
	public Material[] materials;
	public RewardTable[] chests;
	public Dictionary<string, Material> materialDictionary;
	public Dictionary<string, CardData>	cardDictionary;
	
	private Dictionary<string, GameObject> prefabDictionary;
	
	private bool				makeShiny				= false;
	
	void Awake()
	{
		instance			= this;
		
		if(QualitySettings.GetQualityLevel() > 2 && Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer)
		{
			makeShiny		= true;
		}
		else
		{
			makeShiny		= false;
		}
	}
	
	/// <summary>
	/// Dictionary.Add throws on a repeated key, so prefab, material and card asset names must each
	/// be unique. Cards are keyed by their asset name.
	/// </summary>
	public void Setup()
	{
		cardDatas							= new List<CardData>();
		cardDictionary						= new Dictionary<string, CardData>();
        prefabDictionary					= new Dictionary<string, GameObject>();
		
        for(int i = 0; i < prefabs.Length; i++)
        {
            prefabDictionary.Add(prefabs[i].name, prefabs[i]);
        }

		materialDictionary = new Dictionary<string, Material>();
        for(int i = 0; i < materials.Length; i++)
        {
            materialDictionary.Add(materials[i].name, materials[i]);
        }

		MyUtils.Log("**** Loading Resources");
		UnityEngine.Object[] objs = Resources.LoadAll("Cards");

		foreach(UnityEngine.Object obj in objs)
		{
			GameObject			go			= (GameObject)obj;
			if(go)
			{
				CardData		cData		= go.GetComponent<CardData>();
				if(cData)
				{
					cardDatas.Add(cData);
					cardDictionary.Add(cData.name, cData);
				}
			}
		}
		
		SetupContainers();
		
		Persistent.instance.LoadStepFinished();
	}
	/// <summary>
	/// A destroyed container compares equal to null, so a new scene gets fresh containers when the
	/// old ones were removed with the old scene.
	/// </summary>
	public void OnLevelWasLoaded(int level)
	{
		SetupContainers();
	}
	
	/// <summary>
	/// Does nothing if no object named Canvas exists. Passing false to SetParent keeps the prefab's
	/// local layout, and the scale is reset to one.
	/// </summary>
	private void SetupContainers()
	{
		if(cardContainer == null)
		{
			GameObject		canvas	= GameObject.Find("Canvas");
			if(canvas)
			{
				cardContainer	= MakeObject("CanvasContainer").transform;
				cardContainer.name = "Card Container";
				cardContainer.transform.SetParent(canvas.transform, false);
				cardContainer.transform.localScale = Vector3.one;
				
				textContainer	= MakeObject("CanvasContainer").transform;
				textContainer.name = "Text Container";
				textContainer.transform.SetParent(canvas.transform, false);
				textContainer.transform.localScale = Vector3.one;
				
				canvasEffects	= MakeObject("CanvasContainer").transform;
				canvasEffects.name = "Canvas Effects";
				canvasEffects.transform.SetParent(canvas.transform, false);
				canvasEffects.transform.localScale = Vector3.one;
			}
		}
	}
	
	/// <summary>
	/// The dictionary indexer throws for a name that is not registered.
	/// </summary>
	public static GameObject MakeObject(string prefabName, GameObject parentObject = null, bool worldPositionStays = true)
	{
        GameObject prefab = instance.prefabDictionary[prefabName];
        GameObject go = Instantiate(prefab);

        if (parentObject != null)
        {
            go.transform.SetParent(parentObject.transform, worldPositionStays);
        }

        return go;
    }

    public static GameObject MakeObject(GameObject prefab, GameObject parentObject = null, bool worldPositionStays = true)
    {
    	GameObject go = Instantiate(prefab);

        if (parentObject != null)
        {
            go.transform.SetParent(parentObject.transform, worldPositionStays);
        }

        return go;
    }

	/// <summary>
	/// A null cardData is only logged and execution goes on. Any CardData already on the prefab is
	/// destroyed at once, so the card holds only the new copy, which is parented under it.
	/// </summary>
	public static Card MakeCard(CardData cardData, bool shiny = false)
	{
		if(cardData == null)
		{
			MyUtils.LogError("Trying to create a card with no card data");
		}
		
		Card			go;
		if(shiny && instance.makeShiny)
		{
			go			= (Card)MonoBehaviour.Instantiate(instance.shinyCardPrefab);
		}
		else
		{
			go			= (Card)MonoBehaviour.Instantiate(instance.cardPrefab);
		}
		
		CardData		newCardData		= (CardData)MonoBehaviour.Instantiate(cardData);
		if(go.cardData)
		{
			DestroyImmediate(go.cardData.gameObject);
		}
		newCardData.transform.SetParent(go.transform);
		go.cardData							= newCardData;

		go.cardData.CheckImageLoaded();
		
		go.transform.SetParent(instance.cardContainer, false);
		go.transform.localScale				= Vector3.one;
		
		return go;
	}
	
	/// <summary>
	/// Throws for an unknown name, unlike GetCardData.
	/// </summary>
	public static Card MakeCard(string cardName, bool shiny = false)
	{
		CardData							cardData	= instance.cardDictionary[cardName];

		Card								card		= MakeCard(cardData, shiny);
		
		card.cardData.CheckImageLoaded();
		
		return card;
	}
	
	/// <summary>
	/// Returns the shared master, not a copy, or null for an unknown name.
	/// </summary>
	public static CardData GetCardData(string cardName)
	{
		if(instance.cardDictionary.ContainsKey(cardName))
		{
			return instance.cardDictionary[cardName];
		}
		return null;
	}
	
	public static GameObject MakeText(string text)
	{
		GameObject			go		= MakeObject("BubbleText");
		
		BubbleNew			bubble	= go.GetComponent<BubbleNew>();
		bubble.text.text			= text;
	
		go.transform.SetParent(instance.textContainer, false);
		
		return go;
	}
	
	/// <summary>
	/// Returns null before Setup. After Setup it throws for an unknown name.
	/// </summary>
	public static Material GetMaterial(string materialName)
	{
		if(instance.materialDictionary != null)
		{
			return instance.materialDictionary[materialName];
		}
		return null;
	}

	/// <summary>
	/// Returns the first chest whose name matches, or null.
	/// </summary>
	public static RewardTable GetChest(string chestName)
	{
		foreach (RewardTable chest in instance.chests)
		{
			if (chestName == chest.chestName)
				return chest;
		}

		return null;
	}

	public static RewardTable GetRandomChest()
	{
		// Range(int, int) leaves out the upper bound, so i is a valid index when chests is not
		// empty.
		int				i	= UnityEngine.Random.Range(0, instance.chests.Length);
		return instance.chests[i];
	}

	/// <summary>
	/// Copies the image asset's name into unitImageName for each card that has a unit image.
	/// </summary>
	public void SetCardNames()
	{
		MyUtils.Log("Factory setting card names - length = " + instance.cardDatas.Count);
		
		for(int i = 0; i < instance.cardDatas.Count; i++)
		{
			if(instance.cardDatas[i].unitImage != null)
			{
				instance.cardDatas[i].unitImageName		= instance.cardDatas[i].unitImage.name;
				MyUtils.Log("cardDatas[i].unitImageName = " + instance.cardDatas[i].unitImageName);
			}
		}
	}
}
