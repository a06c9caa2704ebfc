/*
 * Keeps a registry of every card spot, indexed by owning player and spot type, and moves cards
 * between spots, both instantly and with DOTween animations. Spots join through AddSpot after
 * ClearSpots has built empty lists, and the lookups (Get, GetSpots, GetAllies, GetOpposing) depend
 * on that registration order. MoveCard updates the spot contents first, then the card's display
 * mode, then its parent-free position and scale tweens. MoveToDeck returns a card to a player's
 * deck list, animates it there without adding it to the deck spot, and then fades and destroys it.
 * The class exposes itself through the static instance set in Awake.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class CardSpots : MonoBehaviour {

	/// <summary>
	/// Indexed by player (0 or 1) and the integer value of the spot type (0 to 8); each cell lists
	/// that player's spots of that type in the order they were added.
	/// </summary>
	public List<CardSpot>[,] typeSpots;
	public List<CardSpot> spots;

	public static CardSpots instance;

	public float cardMoveTime = 0.6f;

	void Awake () {
		instance = this;
		ClearSpots();
	}

	/// <summary>
	/// Replaces both collections with fresh empty lists, so spots added earlier are dropped from
	/// the registry but are not changed themselves.
	/// </summary>
	public void ClearSpots(){
		spots = new List<CardSpot>();
		int numTypes = 9;
		typeSpots = new List<CardSpot>[2,numTypes];
		for (int playerID = 0; playerID < 2; playerID++){
			for (int locType = 0; locType < 9; locType++){
				typeSpots[playerID,locType] = new List<CardSpot>();
			}
		}
	}

	public void AddSpot(CardSpot spot){
		spots.Add(spot);
		// The spot's player must be 0 or 1 and its type value below 9, or the array index throws.
		typeSpots[spot.player,(int)spot.type].Add(spot);
	}

	//actual move action done instantly (use for auto decks)
	public void AddCard(Card card, CardSpot spot){
		card.transform.SetParent(spot.transform);
		if (spot.useParentScale){
			card.transform.localScale = spot.transform.parent.localScale;
		}
		else{
			card.transform.localScale = spot.transform.localScale;
		}
		spot.add(card, true);
	}
	
	//animate a move happening
	public void MoveCard(CardSpot fromSpot, CardSpot toSpot, bool instant = false, bool animateOnly = false){
		if (fromSpot == toSpot){
			MyUtils.LogWarning("Unable to move card to the location it is already in!");
			return;
		}
		if (fromSpot.isEmpty()){
			MyUtils.LogError("Trying to move card from an empty location");
		}
		else{
			// Only the first card of the source spot moves.
			Card card = fromSpot.cards[0];

			//move the actual card
			fromSpot.remove(card);
			// With animateOnly the card leaves the source spot but no spot takes it; MoveToDeck
			// relies on this for a card that is about to be destroyed.
			if (!animateOnly){
				toSpot.add(card, false);	//don't add yet if animation only
			}
			// Drawing the card last puts it above its siblings, and DOComplete jumps any running
			// tween to its end so the new tweens start from a settled transform.
			card.transform.SetAsLastSibling();
			card.transform.DOComplete();
			if (fromSpot.imageEnabled){
				fromSpot.myImage.enabled = true;
			}

			//set card display mode
			switch(toSpot.type){
			case CardSpot.types.DECK:
				card.cardConfigurator.displayMode = CardConfigurator.displayModes.DECK;
				break;
			case CardSpot.types.GRAVEYARD:
				card.cardConfigurator.displayMode = CardConfigurator.displayModes.DEAD;
				break;
			case CardSpot.types.PLAY:
				card.cardConfigurator.displayMode = CardConfigurator.displayModes.NORMAL;
				break;
			case CardSpot.types.STAGING:
				if (toSpot.player == 0) card.cardConfigurator.displayMode = CardConfigurator.displayModes.STAGING_TOP;
				else card.cardConfigurator.displayMode = CardConfigurator.displayModes.STAGING_BOTTOM;
				break;
			}

			//move it visually
			if (instant){
				card.transform.position = toSpot.transform.position;
				if (toSpot.useParentScale){
					card.transform.localScale = toSpot.transform.parent.localScale;
				}
				else{
					card.transform.localScale = toSpot.transform.localScale;
				}
			}
			else{
				// Snapping to the source spot's scale first makes the tween start from where the
				// card was.
				card.transform.localScale = fromSpot.transform.localScale;
				card.ConfigureAll();

				//move to location's scale and position
				if (toSpot.useParentScale){
					card.transform.DOScale(toSpot.transform.parent.localScale, cardMoveTime);
				}
				else{
					// HideCardSpot is only chained in this branch, so spots that use their
					// parent's scale keep their image after the move.
					card.transform.DOScale(toSpot.transform.localScale, cardMoveTime).OnComplete(()=>HideCardSpot(toSpot));
				}
								
								
				// Only staging moves call UpdateTextHack, after the move tween ends.
				if (toSpot.type == CardSpot.types.STAGING){
					card.transform.DOMove(toSpot.transform.position, cardMoveTime).OnComplete(()=>UpdateTextHack(toSpot));
				}
				else{
					card.transform.DOMove(toSpot.transform.position, cardMoveTime);
				}
			}
		}
	}

	//makes staging text appear only after card movement finishes
	private void UpdateTextHack(CardSpot spot){
		// The isFull check skips the update if the spot no longer holds a card by the time the
		// tween finishes.
		if (spot.isFull()){
			spot.cards[0].cardConfigurator.ConfigureStaging();
		}
	}

	//makes card spot image vanish once card has moved on top of it
	private void HideCardSpot(CardSpot spot){
		if (spot.myImage){
			spot.myImage.enabled = false;
		}
	}

	//gets the first empty spot of the type
	//if there is no empty spot, it gets the first spot of the desired type
	public CardSpot Get(int playerID, CardSpot.types locationType, bool firstEmpty){
		// With firstEmpty set, this returns the first existing empty spot, or null when every spot
		// is taken; otherwise it returns the first spot regardless of contents, or null when the
		// player has none of that type.
		if (firstEmpty){
			List<CardSpot> spots = typeSpots[playerID,(int)locationType];
			for (int s = 0; s < spots.Count; s++){
				// The Unity object check skips entries whose spot object has been destroyed.
				if (spots[s] && spots[s].isEmpty()){
					return spots[s];
				}
			}
			return null;
		}
		else{
			List<CardSpot> spots = typeSpots[playerID,(int)locationType];
			if (spots != null && spots.Count > 0){
				return spots[0];
			}
			else return null;
		}
	}

	//gets all the spots of the requested type
	public List<CardSpot> GetSpots(int p, CardSpot.types t){
		return typeSpots[p,(int)t];
	}


	//get all neighbors
	public List<CardSpot> GetNeighbors(CardSpot fromSpot){
		// Returns a copy, so callers can change the list without altering the spot's own
		// neighbors.
		List<CardSpot> neighbors = new List<CardSpot>();
		for (int i = 0; i < fromSpot.neighbors.Count; i++){
			neighbors.Add(fromSpot.neighbors[i]);
		}
		return neighbors;
	}

	//return all cardspots of the same type as this one
	public List<CardSpot> GetAllies(CardSpot fromSpot){
		List<CardSpot> allies = new List<CardSpot>();
		List<CardSpot> cSpots = GetSpots(fromSpot.player, fromSpot.type);
		for (int i = 0; i < cSpots.Count; i++){
			if (fromSpot != cSpots[i]){
				allies.Add(cSpots[i]);
			}
		}
		return allies;
	}

	//sends a message to all spot that receive specials
	public void NotifyAllies(CardSpot fromSpot, string message){
		List<CardSpot> allies = GetAllies(fromSpot);
		for (int i = 0; i < allies.Count; i++){
			if (allies[i].isFull()){
				allies[i].cards[0].NotifySpecials(message);
			}
		}
		// A spot of player 0 notifies Player.opponentInstance and a spot of player 1 notifies
		// Player.instance, the same pairing MoveToDeck uses.
		if (fromSpot.player == 0){
			Player.opponentInstance.NotifySpecials(message);
		}
		else{
			Player.instance.NotifySpecials(message);
		}
	}

	public CardSpot GetOpposing(CardSpot fromSpot){
		if (fromSpot == null){
			MyUtils.LogError("Trying to get opposing spot from null!");
		}
		// Pairing is by position in the two PLAY lists: the third PLAY spot of player 0 faces the
		// third PLAY spot of player 1. fromSpot must be a registered PLAY spot, and both lists
		// need matching lengths.
		List<CardSpot> oppPlayer0 = GetSpots(0, CardSpot.types.PLAY);
		List<CardSpot> oppPlayer1 = GetSpots(1, CardSpot.types.PLAY);

		if (fromSpot.player == 0){
			int index = oppPlayer0.IndexOf(fromSpot);
			return oppPlayer1[index];
		}
		else{
			int index = oppPlayer1.IndexOf(fromSpot);
			return oppPlayer0[index];
		}
	}

	public Card GetOpposingCard(CardSpot fromSpot){
		CardSpot oppSpot = GetOpposing(fromSpot);
		if (oppSpot.isFull()){
			return oppSpot.cards[0];
		}
		return null;
	}
	public Card GetOpposingCard(Card fromCard){
		CardSpot output = GetOpposing(fromCard.currentCardSpot);
		if (output.isFull()){
			return output.cards[0];
		}
		return null;
	}


	public CardSpot GetOpposingPlayer(CardSpot fromSpot){
		CardSpot specialRecipient = null;;
		if (fromSpot.player == 0){
			specialRecipient = Get(1, CardSpot.types.PLAYER, false);
		}
		else{
			specialRecipient = Get(0, CardSpot.types.PLAYER, false);
		}
		return specialRecipient;
	}

	//sends a card from spot to deck
	public void MoveToDeck(CardSpot fromSpot, bool instant = false){
		CardSpot deckP0 = Get(0, CardSpot.types.DECK, false);
		CardSpot deckP1 = Get(1, CardSpot.types.DECK, false);

		// fromSpot must hold a card; its particle effects are destroyed before the move.
		ParticleSystem[] pSystems = fromSpot.cards[0].GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem ps in pSystems){
			Destroy(ps.gameObject);
		}

		Card card = fromSpot.cards[0];

		if (fromSpot.player == 0){
			Player.opponentInstance.deck.Return(card); //return it to deck list
			MoveCard(fromSpot, deckP0, instant, true); //animate it
		}
		else{
			Player.instance.deck.Return(card);
			MoveCard(fromSpot, deckP1, instant, true);
		}
		
		card.GetComponent<CanvasGroup>().DOFade(0f, 0.5f).SetEase(Ease.Linear);
		// The one-second delay lets the 0.5-second fade finish, and with the default cardMoveTime
		// of 0.6 s nearly all of the move too, before the object goes away.
		Destroy(card.gameObject, 1f);
	}

	public void HideEmptySpots(){
		for (int s = 0; s < spots.Count; s++){
			if (spots[s].isEmpty()){
				spots[s].gameObject.SetActive(false);
			}
		}
	}

	public void ClearCards(){
		MyUtils.Log("clearing cards");
		for (int s = 0; s < spots.Count; s++){
			spots[s].ClearSpot();
		}
	}

	/// <summary>
	/// A spot counts as empty when it has no cards or its first entry is null.
	/// </summary>
	public static int GetEmptyCount(List<CardSpot> whichSpots){
		int output = 0;
		for (int s = 0; s < whichSpots.Count; s++){
			if (whichSpots[s].cards.Count == 0 || whichSpots[s].cards[0] == null){
				output++;
			}
		}
		return output;
	}

	/// <summary>
	/// Counts spots with a non-empty card list, without checking the entries for null.
	/// </summary>
	public static int GetFullCount(List<CardSpot> whichSpots){
		int output = 0;
		for (int s = 0; s < whichSpots.Count; s++){
			if (whichSpots[s].cards.Count > 0){
				output++;
			}
		}
		return output;
	}
}
