/*
 * Editor helper that loads background sprites, unit sprites and card prefabs from Resources and
 * keeps name arrays parallel to those lists, so items can be picked by index. Because it runs in
 * edit mode, Update reapplies the selected unit image to the child Card every frame. LoadCard
 * swaps in a fresh instance of the selected prefab and selects its unit image again.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class CardMaker : MonoBehaviour
{
	public Card card;
	[HideInInspector]
	public List<Sprite> backgrounds;
	[HideInInspector]
	public List<Sprite> units;

	[HideInInspector]
	public List<GameObject> cards;

	[HideInInspector]
	public string[] unitNames;
	[HideInInspector]
	public string[] cardNames;

	[HideInInspector]
	public int selectedUnitIndex;

	[HideInInspector]
	public int selectedCardIndex;

	private void Awake()
	{
		LoadObjects();
	}

	/// <summary>
	/// Rebuilds every list from scratch; only assets whose exact type is Sprite are kept, so index
	/// i in unitNames and cardNames matches units and cards.
	/// </summary>
	public void LoadObjects()
	{
		backgrounds = new List<Sprite>();
		units = new List<Sprite>();
		cards = new List<GameObject>();

		Object[] backgroundArray = Resources.LoadAll("Images/Backgrounds");
		Object[] unitArray = Resources.LoadAll("Images/Units");
		Object[] cardPrefabsArray = Resources.LoadAll("Cards");

		for (int i = 0; i < backgroundArray.Length; i++)
		{
			if (backgroundArray[i].GetType() == typeof(Sprite))
			{
				backgrounds.Add((Sprite)backgroundArray[i]);
			}
		}

		for (int i = 0; i < unitArray.Length; i++)
		{
			if (unitArray[i].GetType() == typeof(Sprite))
			{
				units.Add((Sprite)unitArray[i]);
			}
		}

		for (int i = 0; i < cardPrefabsArray.Length; i++)
		{
			// Every object loaded from Cards is cast to GameObject.
			cards.Add((GameObject)cardPrefabsArray[i]);
		}

		unitNames = new string[units.Count];
		for (int i = 0; i < units.Count; i++)
		{
			unitNames[i] = units[i].name;
		}

		cardNames = new string[cards.Count];
		for (int i = 0; i < cards.Count; i++)
		{
			cardNames[i] = cards[i].name;
		}
	}

	private void Update()
	{
		UpdateCard();
	}

	public void UpdateCard()
	{
		card = GetComponentInChildren<Card>();

		// selectedUnitIndex must lie within units; LoadCard sets it here, and outside callers can
		// set it too.
		Sprite u = units[selectedUnitIndex];
		card.cardData.unitImage =  u;

		card.ConfigureAll();
	}

	public void UpdateCardName()
	{
		card.cardData.gameObject.name = card.cardData.cardName;
		card.ConfigureAll(); //to upload newly named card config
	}

	/// <summary>
	/// Renames the card's data object to its cardName and returns that object itself, not a copy.
	/// </summary>
	public GameObject GetPrefab()
	{
		card.cardData.gameObject.name = card.cardData.cardName;
		GameObject toCreate = card.cardData.gameObject;
		return toCreate;
	}

	public void LoadCard()
	{
		MyUtils.Log("loading card " + cards[selectedCardIndex], false);

		// The old data object is destroyed immediately, which also works in edit mode, before the
		// new instance takes its place under the card.
		GameObject cardInstance = Instantiate(cards[selectedCardIndex]);
		cardInstance.name = MyUtils.StripClone(cardInstance.name); //prefabs named xxx(Clone) for some reason.

		if (card.cardData)
		{
			DestroyImmediate(card.cardData.gameObject);
		}

		cardInstance.transform.SetParent(card.transform); //parent as original;
		card.cardData = cardInstance.GetComponent<CardData>();
		card.ConfigureAll();

		LoadObjects();

		// The slot holding the loaded card's image is selected when that image is set.
		for (int i = 0; i < units.Count; i++)
		{
			Sprite u = card.cardData.unitImage;

			if (u && units[i] == u)
			{
				selectedUnitIndex = i;
				break;
			}
		}
	}
}
