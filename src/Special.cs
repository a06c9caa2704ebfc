/*
 * Defines a card or hero ability whose targeting rules and visual effects are set as serialized
 * fields, with the ability's actual behaviour left to other components on the same GameObject.
 * Process gates the ability on activity and paralysis, plays self effects and then broadcasts
 * ProcessSpecial so those components can act; they call GetValidTargets, GetOpposingTarget or the
 * adjacent-target helpers, and PlayTargetEffects for each hit. Every effect instance spawned by
 * PlayEffect is tracked in playingEffects, which isFinished polls and StopEffects or OnDestroy
 * tear down. Owner, card and spot are resolved lazily from the parent hierarchy, falling back to
 * Player.instance.
 */
#define USE_LOGS

using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Special : MonoBehaviour {

	public enum targetGroups {
		ALL = 0,
		FRIENDLY,
		ENEMY
	}

	public enum targetTypes {
		ALL = 0,
		CLASS,
		FACTION,
		TAG,
		SUMMON,
		UNSUMMON,
		SINGLEENEMY,
		IGNORECLASS,
		SPELLCAST,
		DRAWCARD
	}

	public string specialName;
	public string description;
	public bool showSpecial = true;

	/// <summary>
	/// Rebuilds the full target list on every read, so it reflects the board at the moment it is
	/// read.
	/// </summary>
	public int validTargetCount {
		get {
			return GetValidTargets().Count;
		}
	}

	public bool passive;
	public bool debuff;
	public bool buff;
	public float stepTimeOverride;

	public EffectGroup[] selfEffectPrefabs;
	public EffectGroup[] selfEffectPrefabsLoFi;
	public float[] selfEffectDelays;

	public EffectGroup[] targetEffectPrefabs;
	public EffectGroup[] targetEffectPrefabsLoFi;
	public float[] targetEffectDelays;

	public bool playEffects = true;

	public bool corrodable = true;

	// flags
	public bool	basicAttack = false;
	public bool magic = false;
	public bool ranged = false;
	public bool melee = false;
	public bool blockable = false;

	public bool activeWhenParalyzed = false;

	// internal
	private Player m_myPlayer;
	/// <summary>
	/// -1 marks the side as not yet resolved; the playerID getter uses it to trigger UpdateOwner.
	/// </summary>
	private int m_playerID = -1;

	public bool hadTargets = false;
	List<EffectGroup> playingEffects;

	//target types
	public targetGroups targetGroup = targetGroups.ENEMY;
	public targetTypes targetType = targetTypes.ALL;

	public CardData.cardClasses targetClass;
	/// <summary>
	/// The default of MAX keeps the CLASS and IGNORECLASS tests in isValidTarget effectively
	/// one-class unless a second class is set.
	/// </summary>
	public CardData.cardClasses targetClass2 = CardData.cardClasses.MAX;	
	public CardData.cardColors targetFaction;
	public string targetTag;
	public List<Special> ingoreTargetSpecials;

	public Special hasTargetSpecial = null;

	public bool targetNoAttackCards = true;
	public bool targetStealth = false;
	public bool targetDeadCards = false;

	public bool autoSelfEffects = true;

	private int quality = 0;

	public int playerID {
		get {
			// If UpdateOwner finds no spot, the id stays -1, so the next read tries again.
			if (m_playerID == -1) {
				UpdateOwner();
			}
			return m_playerID;
		}
		set {
			m_playerID = value;
		}
	}

	public Player myPlayer {
		get {
			if (m_myPlayer == null) {
				m_myPlayer = (Player) MyUtils.GetComponentInParentTree ("Player", gameObject);
			}
			// With no Player in the parent tree, the ability is treated as belonging to the local
			// player instance.
			if(m_myPlayer == null){
                m_myPlayer = Player.instance;
            }
			return m_myPlayer;
		}
		set {
			m_myPlayer = value;
			// Player.instance is side 1 and anyone else is side 0; SetOwner applies the same
			// mapping.
			if(m_myPlayer == Player.instance){
				m_playerID = 1;
			}else{
				m_playerID = 0;
			}
		}
	}

	private Card m_myCard;
	public Card myCard {
		get{
			if(m_myCard == null){
				m_myCard = (Card)MyUtils.GetComponentInParentTree("Card", gameObject);
			}
			return m_myCard;
		}
	}

	private CardSpot m_mySpot;
	/// <summary>
	/// Recomputed on each read rather than cached: a card reports its current spot, which changes
	/// as it moves, while a card-less ability uses the first PLAYER spot of its owner's side.
	/// </summary>
	public CardSpot mySpot {
		get {
			if (myCard != null) {
				m_mySpot = myCard.currentCardSpot;
			}else if(myPlayer != null){
				if(m_myPlayer == Player.instance){
					m_mySpot = CardSpots.instance.GetSpots(1, CardSpot.types.PLAYER)[0];
				}else{
					m_mySpot = CardSpots.instance.GetSpots(0, CardSpot.types.PLAYER)[0];
				}
			}
			return m_mySpot;
		}
	}

	public void UpdateOwner(){
		// Re-resolves the card first, and only looks for a Player when this ability is not on a
		// card.
		m_myCard = (Card)MyUtils.GetComponentInParentTree ("Card", gameObject);
		if(m_myCard == null){
			m_myPlayer = (Player)MyUtils.GetComponentInParentTree ("Player", gameObject);
		}
		if (m_myPlayer == null) {
			m_myPlayer = Player.instance;
		}
		if (mySpot) {
			m_playerID = mySpot.player;
		}
	}

	public void SetOwner(Player myPlayer){
		m_myPlayer = myPlayer;
		if (myPlayer == Player.instance) {
			m_playerID = 1;
		} else {
			m_playerID = 0;
		}
	}

	/// <summary>
	/// When instant is true, playEffects becomes false, and every effect method and StopEffects
	/// then do nothing until the next non-instant Process call.
	/// </summary>
	public void Process(bool instant){
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        hadTargets = false;

		if(playingEffects == null){
			playingEffects = new List<EffectGroup>();
		}

		if (myCard) {
			// A paralyzed or stunned card returns before playEffects is assigned, so that flag
			// keeps its previous value.
			if(myCard.paralyzed || myCard.stunned){
				if(!activeWhenParalyzed){
					return;
				}
			}
		}

		// Cached for PlaySelfEffects and PlayTargetEffects, which pick the LoFi arrays below level
		// 2.
		quality = QualitySettings.GetQualityLevel();

		playEffects = !instant;
		if(playEffects){
			if((myCard != null)){
				myCard.cardConfigurator.SetHighlight(true);
				// The highlight is switched back off by HighlightOff after 0.5 seconds.
				StartCoroutine(HighlightOff());
				if(autoSelfEffects){
					PlaySelfEffects();
				}
			}else if(myPlayer != null){
				if(autoSelfEffects){
					PlaySelfEffects();			
				}
			}
		}

		// send to derived self
		gameObject.SendMessage("ProcessSpecial", SendMessageOptions.DontRequireReceiver);
	}

	public void PlaySelfEffects(){
		if(!playEffects || !gameObject.activeInHierarchy){
			return;
		}
		// Delays pair with prefabs by index, and extra prefabs play at once; e.g. quality 1, two
		// LoFi prefabs, delays [0.2] give starts at 0.2 s and 0 s.
		if(quality < 2 && selfEffectPrefabsLoFi.Length > 0){
			for(int i = 0; i < selfEffectPrefabsLoFi.Length; i++){
				if(selfEffectDelays.Length > i){
					StartCoroutine(PlayEffect(selfEffectPrefabsLoFi[i], mySpot, mySpot, selfEffectDelays[i]));
				}else{
					StartCoroutine(PlayEffect(selfEffectPrefabsLoFi[i], mySpot, mySpot, 0));
				}
			}
		}else{
			for(int i = 0; i < selfEffectPrefabs.Length; i++){
				if(selfEffectDelays.Length > i){
					StartCoroutine(PlayEffect(selfEffectPrefabs[i], mySpot, mySpot, selfEffectDelays[i]));
				}else{
					StartCoroutine(PlayEffect(selfEffectPrefabs[i], mySpot, mySpot, 0));
				}
			}
		}		
	}

	/// <summary>
	/// initialDelay is added to each per-prefab delay, so with initialDelay 0.3 and delay 0.2 an
	/// effect starts at 0.5 s.
	/// </summary>
	public void PlayTargetEffects(CardSpot sourceSpot, CardSpot targetSpot, float initialDelay = 0f){
		if(!playEffects){
			return;
		}
		if(quality < 2 && targetEffectPrefabsLoFi.Length > 0){
			for(int i = 0; i < targetEffectPrefabsLoFi.Length; i++){
				if(targetEffectDelays.Length > i){
					StartCoroutine(PlayEffect(targetEffectPrefabsLoFi[i], sourceSpot, targetSpot, initialDelay + targetEffectDelays[i]));
				}else{
					StartCoroutine(PlayEffect(targetEffectPrefabsLoFi[i], sourceSpot, targetSpot, initialDelay));
				}
			}
		}else{
			for(int i = 0; i < targetEffectPrefabs.Length; i++){
				if(targetEffectDelays.Length > i){
					StartCoroutine(PlayEffect(targetEffectPrefabs[i], sourceSpot, targetSpot, initialDelay + targetEffectDelays[i]));
				}else{
					StartCoroutine(PlayEffect(targetEffectPrefabs[i], sourceSpot, targetSpot, initialDelay));
				}
			}
		}		
	}

	public void PlayOtherEffect(EffectGroup effectPrefab, CardSpot sourceSpot, CardSpot destSpot, float delay){
		if(!playEffects){
			return;
		}
		StartCoroutine(PlayEffect(effectPrefab, sourceSpot, destSpot, delay));
	}

	/// <summary>
	/// The spots and playEffects are checked after the wait, so an effect whose spot vanished or
	/// whose ability was stopped during the delay is never spawned.
	/// </summary>
	IEnumerator PlayEffect(EffectGroup prefab, CardSpot sourceSpot, CardSpot destSpot, float delay){

		yield return new WaitForSeconds(delay);
		if(sourceSpot == null || destSpot == null){
			MyUtils.LogWarning("source or dest spot is null for effect playback");
			yield break;
		}
		if(!playEffects){
			yield break;
		}

		EffectGroup newEffect = (EffectGroup)Instantiate(prefab);
		switch(newEffect.type){
		case EffectGroup.types.HERO:
			// Hero effects for the local player's side go to the p2 location, and all others go to
			// p1.
			if(myPlayer == Player.instance){
				newEffect.transform.SetParent(GamePlayer.instance.p2EffectLocation, false);
			}else{
				newEffect.transform.SetParent(GamePlayer.instance.p1EffectLocation, false);
			}
			break;
		case EffectGroup.types.CARD:
			// Card effects attach to the first card on the destination spot so they follow that
			// card.
			if(destSpot && destSpot.cards.Count > 0) {
                if (destSpot.cards[0] == null)
                {
                    DestroyImmediate(newEffect.gameObject);
                    yield break;
                }
				if(newEffect.attachToCenterAnchor){
					newEffect.transform.SetParent(destSpot.cards[0].centerAnchor.transform, false);
				}else{
					newEffect.transform.SetParent(destSpot.cards[0].transform, false);
				}
			}else{
				// With no card on the destination spot, the effect object is destroyed
				// immediately. The later checks on newEffect then skip the invert step and
				// registration.
				DestroyImmediate(newEffect.gameObject);
			}
			break;
		case EffectGroup.types.WORLD:
			// set pos
			Vector3 startPos = sourceSpot.GetEffectPosition();
			Vector3 offset = Vector3.zero;

			// offset the start
			if ((sourceSpot.cards != null) && (sourceSpot.cards.Count > 0) && sourceSpot.cards[0].cardData.projectileOffset != Vector3.zero) {
				RectTransform rt = (RectTransform)sourceSpot.cards[0].centerAnchor.transform;
				Vector3 centerPos = rt.transform.position;
				rt.anchoredPosition = sourceSpot.cards[0].cardData.projectileOffset;
				offset = rt.transform.position - centerPos;
				rt.anchoredPosition = Vector2.zero;
			}

			newEffect.transform.position = startPos + offset;
			// move to dest
			if(sourceSpot != destSpot){
				// Travel uses a DOTween move lasting 0.5 seconds; self-targeted effects stay at
				// the start point.
				newEffect.transform.DOMove(destSpot.GetEffectPosition(), 0.5f);
			}
			break;
		case EffectGroup.types.RAY:
			// set pos
			Vector3 effectPosition = destSpot.GetEffectPosition();

			newEffect.transform.position = effectPosition;
			// The effect sits at the destination, so both line points are given as offsets from
			// it: point 0 at the source (plus projectile offset) and point 1 at the destination.
			LineRenderer lr = newEffect.GetComponentInChildren<LineRenderer>();
			Vector3 startOffset = Vector3.zero;

			// offset the start
			if ((sourceSpot.cards != null) && (sourceSpot.cards.Count > 0) && sourceSpot.cards[0].cardData.projectileOffset != Vector3.zero) {
				RectTransform rt = (RectTransform)sourceSpot.cards[0].centerAnchor.transform;
				Vector3 centerPos = rt.transform.position;
				rt.anchoredPosition = sourceSpot.cards[0].cardData.projectileOffset;
				startOffset = rt.transform.position - centerPos;
				rt.anchoredPosition = Vector2.zero;
			}

			Vector3  p1 = sourceSpot.GetEffectPosition()- effectPosition +startOffset;
			Vector3 p2 = Vector3.zero;

			lr.SetPosition(0, p1);
			lr.SetPosition(1, p2);
			break;
		}

		// invert if card isn't on top
		if(destSpot.player == 1 && newEffect && newEffect.invertable){
			newEffect.inverted = true;
		}

		if(newEffect){
			if(playingEffects == null){
				playingEffects = new List<EffectGroup>();
			}
			playingEffects.Add(newEffect);
			newEffect.Play();
		}
	}

	IEnumerator HighlightOff(){
		yield return new WaitForSeconds(0.5f);
		if(myCard){
			myCard.cardConfigurator.SetHighlight(false);
		}
	}

	/// <summary>
	/// Null entries count as finished, so effects already stopped or destroyed never block
	/// completion.
	/// </summary>
	public bool isFinished(){
		if(playingEffects == null){
			return true;
		}
		for(int i = 0; i < playingEffects.Count; i++){
			if(playingEffects[i] != null && !playingEffects[i].isFinished()){
				return false;
			}
		}
		return true;
	}

	public void StopEffects(){
		if(!playEffects){
			return;
		}
		if(playingEffects != null){
			for(int i = 0; i < playingEffects.Count; i++){
				if(playingEffects[i] != null){
					// Destruction is delayed by half a second, and the slot is nulled at once; the
					// list keeps its length.
					Destroy(playingEffects[i].gameObject, 0.5f);
					playingEffects[i] = null;
				}
			}
		}
	}

	public void OnGraveyard(){
		StopEffects();
	}

	void OnSpecialRemoved(){
		StopEffects();
	}

	/// <summary>
	/// Destroys tracked effects immediately, including those parented elsewhere, such as the hero
	/// effect locations.
	/// </summary>
	void OnDestroy(){
		if(playingEffects != null){
			for(int i = 0; i < playingEffects.Count; i++){
				if(playingEffects[i]){
					Destroy(playingEffects[i].gameObject);
				}
			}
		}
	}

	public List<Card> GetValidTargets(){
		List<Card> targets = new List<Card>();
		// Only the first card in each full PLAY spot is tested; for ALL, side 0 is listed before
		// side 1.
		switch(targetGroup){
		case targetGroups.ALL:
			// check player 0 spots
			List<CardSpot> spots = CardSpots.instance.GetSpots(0, CardSpot.types.PLAY);
			foreach (CardSpot spot in spots) {
				if(spot.isFull()){
					if(isValidTarget(spot.cards[0])){
						targets.Add(spot.cards[0]);
					}
				}
			}
			// check player 1 spots
			spots = CardSpots.instance.GetSpots(1, CardSpot.types.PLAY);
			foreach (CardSpot spot in spots) {
				if(spot.isFull()){
					if(isValidTarget(spot.cards[0])){
						targets.Add(spot.cards[0]);
					}
				}
			}
			break;
		case targetGroups.FRIENDLY:
			spots = CardSpots.instance.GetSpots(playerID, CardSpot.types.PLAY);
			foreach (CardSpot spot in spots) {
				if(spot.isFull()){
					if(isValidTarget(spot.cards[0])){
						targets.Add(spot.cards[0]);
					}
				}
			}
			break;
		case targetGroups.ENEMY: {
				List<CardSpot> checkSpots;
				// Any id other than 0 counts as side 1, so the enemy side is 0 in that case.
				if(playerID == 0){
					checkSpots = CardSpots.instance.GetSpots(1, CardSpot.types.PLAY);
				}else{
					checkSpots = CardSpots.instance.GetSpots(0, CardSpot.types.PLAY);
				}
				foreach (CardSpot spot in checkSpots) {
					if(spot.isFull()){
						if(isValidTarget(spot.cards[0])){
							targets.Add(spot.cards[0]);
						}
					}
				}
			}
			break;
		}
		return targets;
	}

	public Card GetOpposingTarget(){
		CardSpot facingSpot = CardSpots.instance.GetOpposing(mySpot);
		if(facingSpot && facingSpot.isFull()){
			return facingSpot.cards[0];
		}else{
			return null;
		}
	}

	/// <summary>
	/// The opposing card comes first; neighbors of the opposing spot are added only when
	/// requireOpponentForNeighbors is false or that spot was occupied.
	/// </summary>
	public List<Card> GetOpposingAndAdjacentTargets(bool requireOpponentForNeighbors){
		List<Card> targets = new List<Card>();

		CardSpot opposingSpot = CardSpots.instance.GetOpposing(mySpot);
		if(opposingSpot && opposingSpot.isFull()){
			targets.Add(opposingSpot.cards[0]);
		}
		if(!requireOpponentForNeighbors || targets.Count > 0){
			List<CardSpot> neighbors = opposingSpot.neighbors;
			for(int i = 0; i < neighbors.Count; i++){
				if(neighbors[i].isFull()){
					targets.Add(neighbors[i].cards[0]);
				}
			}	
		}
		return targets;
	}

	public List<CardSpot> GetOpposingAndAdjacentSpots(){
		List<CardSpot> spots = new List<CardSpot>();

		CardSpot opposingSpot = CardSpots.instance.GetOpposing(mySpot);
		spots.Add(opposingSpot);
		List<CardSpot> neighbors = opposingSpot.neighbors;
		for(int i = 0; i < neighbors.Count; i++){
			spots.Add(neighbors[i]);
		}
		return spots;
	}

	/// <summary>
	/// Rejections run first (stealth, zero defense, zero attack, ignored specials), then the
	/// targetType match, then the optional hasTargetSpecial requirement.
	/// </summary>
	public bool isValidTarget(Card targetCard){
		bool valid = false;
				
		if(!targetStealth && targetCard.HasSpecial("Stealthy")){
			return false;
		}

		if(!targetDeadCards && targetCard.cardData.defense <= 0){
			return false;
		}

		// With targetNoAttackCards false, cards whose attack is 0 or less are rejected; with it
		// true, attack is not checked.
		if(!targetNoAttackCards && targetCard.cardData.attack <= 0){
			return false;
		}

		for(int i = 0; i < ingoreTargetSpecials.Count; i++){
			if(targetCard.HasSpecial(ingoreTargetSpecials[i])){
				return false;
			}
		}

		// Target types without a case here, such as SUMMON, SPELLCAST and DRAWCARD, leave valid
		// false, so every card is rejected.
		switch(targetType)
		{
		case targetTypes.ALL:
			valid = true;
			break;
		case targetTypes.CLASS:
			if(targetCard.cardData.cardClass == targetClass || targetCard.cardData.cardClass == targetClass2){
				valid = true;
			}
			break;
		case targetTypes.IGNORECLASS:
			if(targetCard.cardData.cardClass != targetClass && targetCard.cardData.cardClass != targetClass2){
				valid = true;
			}
			break;
		case targetTypes.FACTION:
			if(targetCard.cardData.cardColor == targetFaction){
				valid = true;
			}
			break;
		case targetTypes.UNSUMMON:
			valid = true;
			break;
		case targetTypes.SINGLEENEMY:
			valid = true;
			break;
		case targetTypes.TAG:
			if(targetCard.cardData.tags != null){
				for (int i = 0; i < targetCard.cardData.tags.Length; i++) {
					if(targetCard.cardData.tags[i] == targetTag){
						valid = true;
						break;
					}
				}
			}
			break;
		}

		// A type match is not enough on its own when hasTargetSpecial is set; the card must also
		// carry a special with that name.
		if(valid && hasTargetSpecial != null){
			return targetCard.HasSpecial(hasTargetSpecial.specialName);
		}else{
			return valid;
		}
	}

	public void RefreshSpecial(Special whichSpecial, float delay){
		StartCoroutine(RefreshSpecialDelay(whichSpecial, delay));
	}

	/// <summary>
	/// After the delay, refreshes the owning card's displayed stats before asking the given
	/// special's object to show its effects.
	/// </summary>
	IEnumerator RefreshSpecialDelay(Special whichSpecial, float delay){
		yield return new WaitForSeconds(delay);
		if(myCard){
			myCard.cardConfigurator.ConfigureStats();
		}
		whichSpecial.SendMessage("ShowEffects", SendMessageOptions.DontRequireReceiver);
	}
}
