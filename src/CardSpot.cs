/*
 * Keeps the list of cards in one board or menu slot and the world position where effects aimed at
 * the slot should land. Awake creates the list and records whether the slot's Image starts
 * enabled. Start computes the rect's world center and calls Initialize, which registers the slot
 * with CardSpots and, for player slots, shifts the effect position by the hero's projectile
 * offset. Start also hides the image at the lowest quality level. add sets each card's
 * currentCardSpot, and remove re-shows the slot image once the slot empties.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class CardSpot : MonoBehaviour 
{
	public enum types
	{ 
		DECK, STAGING, PLAY, GRAVEYARD, PLAYER, COLLECTION, COMBINER, GENERIC, SPELL, MAX
	};

	public int						player;
	public CardSpot.types			type;
	public List<Card>				cards;
	public List<CardSpot>			neighbors;
	
	private RectTransform			myRect;
	private Vector3[]				corners;
	private Vector3					centerPoint;
	public	Image					myImage;
	public bool						useParentScale;
	
	private bool					initialized;
	public bool						imageEnabled;
	private Vector3					effectPosition;
	public RectTransform			centerAnchor;
	private int						quality;

	void Awake()
	{
		cards = new List<Card>();
		myImage = GetComponent<Image>();
		if (myImage)
		{
			imageEnabled = myImage.enabled;
		}
		else
		{
			imageEnabled = false;
		}
	}

	void Start ()
	{
		myRect = GetComponent<RectTransform>();
		corners = new Vector3[4];
		myRect.GetWorldCorners(corners);
		// World corners 0 and 2 are opposite corners of the rect, so their midpoint is its center;
		// z is then forced to 0.
		centerPoint.x = (corners[0].x + corners[2].x) / 2f;
		centerPoint.y = (corners[0].y + corners[2].y) / 2f;
		centerPoint.z = (corners[0].z + corners[2].z) / 2f;
		centerPoint.z = 0;
		effectPosition = centerPoint;
		
		Initialize();
		
		quality = QualitySettings.GetQualityLevel();
		// At quality level 0 the image is hidden, and clearing imageEnabled stops remove and
		// ClearSpot from showing it again.
		if (quality < 1) 
		{
			imageEnabled = false;
			if (myImage)
			{
				myImage.enabled = false;
			}
		}
	}

	public void Initialize()
	{
		// The guard makes repeated calls harmless; without it a second call would wipe cards and
		// register the slot with CardSpots again.
		if (!initialized)
		{
			cards = new List<Card>();
			
			if (CardSpots.instance) { CardSpots.instance.AddSpot(this); }
		
			if (type == types.PLAYER && centerAnchor)
			{
				Vector3 originalCenterAnchor = centerAnchor.transform.position;
	
				Vector2 avatarOffset = Vector2.zero;
				if (player == 0) 
				{ 
					// Slot player 0 takes the opponent hero's offset and any other value takes the
					// local hero's, so both heroes must be selected before this runs.
					avatarOffset = Player.opponentInstance.selectedHero.projectileOffset;
				}
				else
				{
					avatarOffset = Player.instance.selectedHero.projectileOffset;
				}
	
				// The anchor is moved by the offset and then put back, which converts the anchored
				// offset into a world-space delta. For example, if the anchor's world position
				// shifts from (5,2) to (5.3,2.4), the effect position moves by (0.3,0.4).
				centerAnchor.anchoredPosition = avatarOffset;
				avatarOffset = centerAnchor.transform.position - originalCenterAnchor;
				centerAnchor.anchoredPosition = Vector2.zero;
	
				effectPosition.x += avatarOffset.x;
				effectPosition.y += avatarOffset.y;
			}
		}
		initialized = true;
	}

	public void	add(Card card, bool snapPosition = false)
	{		
		cards.Add(card);
		card.currentCardSpot = this;

		if (snapPosition) 
		{
			RectTransform cardRT;
			cardRT = card.GetComponent<RectTransform>();
			myRect = GetComponent<RectTransform>();
			// Snapping puts the card at the slot's world position and resets its scale.
			cardRT.position = myRect.position;
			card.transform.localScale = Vector3.one;
		}
	}
	
	public void	remove(Card card)
	{
		cards.Remove(card);
		// The slot image reappears when the last card leaves, unless it was off at start or hidden
		// by low quality.
		if ((cards.Count == 0) && imageEnabled)
		{
			myImage.enabled = true;
		}
	}

	public bool isEmpty()
	{
		if (cards == null || cards.Count == 0) { return true; }
		return false;
	}

	public bool isFull()
	{
		// This is exactly the negation of isEmpty: true once at least one card is held.
		if ((cards != null) && cards.Count > 0) { return true; }
		return false;
	}

	public Vector3 GetEffectPosition()
	{
		return effectPosition;
	}

	public void ClearSpot()
	{
		for (int i= 0; i < cards.Count; ++i)
		{
			if (cards[i] != null)
			{
				// Card objects are destroyed rather than moved, and null entries are skipped.
				Destroy(cards[i].gameObject);
			}
		}
		cards = new List<Card>();

		if (imageEnabled)
		{
			myImage.enabled = true;
		}
	}

	public Card GetRandom()
	{
		if (cards.Count > 0)
		{
			// Integer Random.Range excludes the upper bound, so any index from 0 to Count-1 can
			// come back.
			int index = Random.Range(0, cards.Count);
			return cards[index];
		}
		return null;
	}
}
