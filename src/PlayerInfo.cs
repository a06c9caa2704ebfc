/*
 * Battle HUD for one side, chosen by isPlayer. Start binds to the player or opponent from
 * Persistent and fills in name, level, equipment and specials. Refresh reloads the portrait, deck
 * count and health, and UpdateStats refreshes those counts, pulsing a label only when its value
 * differs from lastHealth or lastCardCount. Highlight and Unhighlight tint both portraits and play
 * the highlight effect forward or backward, while DeathEffect spawns an effect and hides the
 * portrait 1.5 seconds later until Reset shows it again.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections;

public class PlayerInfo : MonoBehaviour {
	Player myPlayer;
	public Slider healthSlider;
	public TMPro.TextMeshProUGUI playerName;
	public TMPro.TextMeshProUGUI heroLevel;
	public TMPro.TextMeshProUGUI deckCount;
	public TMPro.TextMeshProUGUI specials;
	public Image backgroundImage;
	public Image foregroundImage;
	public TMPro.TextMeshProUGUI healthText;
	public GameObject specialBackground;
	public Effect damageEffectPrefab;
	public GameObject deathEffect;
	public Transform deathEffectLocation;
	public Tooltip specialsTooltip;
	public Transform hitTextLocation;
	public EquipmentButton eq1Button;
	public EquipmentButton eq2Button;
	Color highlightColor;
	Color dimColor;
	public ShowHeroDetail showHeroDetail;
	public int playerID;
	public bool isPlayer = false;

	int lastHealth;
	int lastCardCount;

	public AnimateValue highlightFX;

	public void Start(){
		// Below quality level 2 the burning effect and its AnimateValue are destroyed, so the
		// highlightFX checks in Highlight and Unhighlight then test false and skip them.
		if(QualitySettings.GetQualityLevel () < 2){ //LOW SETTINGS
			Destroy(highlightFX.GetComponent<_2dxFX_BurningFX>());
			Destroy(highlightFX);
		}

		highlightColor = Color.white;
		// The dim tint is one third brightness at full alpha.
		dimColor = new Color(0.33f, 0.33f, 0.33f, 1);
		if(isPlayer){
			myPlayer = Persistent.instance.player;
			// Equipment comes from the static Player instances, not from myPlayer.
			eq1Button.myEquipment = Player.instance.deck.eq1;
			eq2Button.myEquipment = Player.instance.deck.eq2;
		} else {
			myPlayer = Persistent.instance.opponent;
			eq1Button.myEquipment = Player.opponentInstance.deck.eq1;
			eq2Button.myEquipment = Player.opponentInstance.deck.eq2;
		}
		eq1Button.Configure();
		eq2Button.Configure();
		playerName.text = myPlayer.displayName;

		if(myPlayer && myPlayer.selectedHero){
			heroLevel.text = "level " + myPlayer.selectedHero.level;
		} else {
			heroLevel.text = string.Empty;
		}
		// Reached even when selectedHero is missing; then there are no specials.
		string newSpecials = myPlayer.selectedHero ? myPlayer.selectedHero.specialsText : string.Empty;
		// With no specials text, the whole specials background is hidden.
		if(newSpecials == string.Empty){
			specialBackground.SetActive(false);
		} else {
			specials.text = myPlayer.selectedHero.specialsText;
			specialsTooltip.tooltipText = myPlayer.selectedHero.AbilitySpecialsText(0);
		}
		showHeroDetail.myHero = myPlayer.selectedHero;
	}

	public void Refresh(){
		if(isPlayer){
			myPlayer = Persistent.instance.player;
		} else {
			myPlayer = Persistent.instance.opponent;
		}
		playerName.text = myPlayer.displayName;
		if(myPlayer && myPlayer.selectedHero){
			heroLevel.text = "level " + myPlayer.selectedHero.level;
		} else {
			heroLevel.text = string.Empty;
		}
		deckCount.text = myPlayer.deck.playCards.Count.ToString();
		if(myPlayer.selectedHero){
			foregroundImage.sprite = myPlayer.selectedHero.heroFG;
			// A hero without a background sprite uses its foreground sprite for both images.
			if(myPlayer.selectedHero.heroBG){
				backgroundImage.sprite = myPlayer.selectedHero.heroBG;
			} else {
				backgroundImage.sprite = myPlayer.selectedHero.heroFG;
			}
		}
		// Hands the foreground image to the player object.
		myPlayer.battleImage = foregroundImage;

		healthSlider.maxValue = myPlayer.maxHealth;
		healthSlider.value = myPlayer.health;
		healthText.text = myPlayer.health.ToString();
		
		if(myPlayer.selectedHero){
			specialsTooltip.tooltipText = myPlayer.selectedHero.AbilitySpecialsText(0);
		}
		// Caches the values now shown so the next UpdateStats does not pulse them.
		lastCardCount = myPlayer.deck.playCards.Count;
		deckCount.text = lastCardCount.ToString();
		
		lastHealth = myPlayer.health;
		healthText.text = lastHealth.ToString();
	}

	public void UpdateStats(){
		if(myPlayer){
			int cardCount = myPlayer.deck.playCards.Count;
			deckCount.text = cardCount.ToString();
			if(lastCardCount != cardCount){
				lastCardCount = cardCount;
				// The label jumps to double size and shrinks back over 0.4 s. For example, a deck
				// going from 20 to 19 pulses once, and unchanged counts don't pulse.
				deckCount.transform.localScale = Vector3.one * 2;
				deckCount.DOComplete();
				deckCount.DOScale(1, 0.4f);
			}

			healthSlider.maxValue = myPlayer.maxHealth;
			healthSlider.value = myPlayer.health;
			healthText.text = myPlayer.health.ToString();
			
			// Health pulses the same way, only when it differs from the last shown value.
			if(lastHealth != myPlayer.health){
				lastHealth = myPlayer.health;
				healthText.DOComplete();
				healthText.transform.localScale = Vector3.one * 2;
				healthText.transform.DOScale(1, 0.4f);
			} 
		}
	}

	public void DamageEffect(){
		Effect newEffect = Instantiate(damageEffectPrefab) as Effect;
		// Passing false keeps the effect's local position, rotation and scale relative to the
		// portrait.
		newEffect.transform.SetParent(foregroundImage.transform, false);
		newEffect.TriggerEffect();

	}

	public void DeathEffect(){
		GameObject newEffect = Instantiate(deathEffect) as GameObject;
		newEffect.transform.SetParent(deathEffectLocation.transform, false);
		// HideImage deactivates the portrait after 1.5 seconds.
		StartCoroutine(HideImage());
	}

	IEnumerator HideImage(){
		yield return new WaitForSeconds(1.5f);
		foregroundImage.gameObject.SetActive(false); 
	}

	public void Reset(){
		foregroundImage.gameObject.SetActive(true); 
	}

	public void Highlight(){
		foregroundImage.DOColor(highlightColor, 0.5f);
		backgroundImage.DOColor(highlightColor, 0.5f);
		if(highlightFX){
			highlightFX.backwards = false;
			highlightFX.Play();
		}
	}

	public void Unhighlight(){
		foregroundImage.DOColor(dimColor, 0.5f);
		backgroundImage.DOColor(dimColor, 0.5f);
		if(highlightFX){
			highlightFX.backwards = true;
			highlightFX.Play();
		}
	}
}
