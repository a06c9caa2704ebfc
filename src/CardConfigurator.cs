/*
 * Fills a card's UI from a CardData and switches which visual groups show for the current
 * displayMode. ConfigureAll does the full setup: it stores the data, sets name, type, art, rarity
 * overlay and faction inset, calls ConfigureStats, then enables groups per mode. ConfigureStats
 * with no argument and ConfigureStaging refresh only the numbers from the stored myData, so
 * ConfigureAll or ConfigureStats with data must run first. Logos follow the hideCardLogo flag set
 * by SetCardback only when ConfigureAll next runs. Rare and higher rarities start a coroutine that
 * replays the shine animations on a timer.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CardConfigurator : MonoBehaviour
{
	[ExecuteInEditMode]
	public enum displayModes
	{ 
		NORMAL,
		STAGING,
		DEAD,
		DECK,
		STAGING_TOP,
		STAGING_BOTTOM,
		CARDOPEN,
		STORE,
		MAX
	}

	/// <summary>
	/// Read by ConfigureAll and ConfigureStats to pick what is visible; changing it has no effect
	/// until one of them runs again.
	/// </summary>
	public displayModes displayMode;
	public TextMeshProUGUI cardNameText;
	public TextMeshProUGUI cardTypeText;
	public TextMeshProUGUI attackValueText;
	public TextMeshProUGUI defenseValueText;
	public TextMeshProUGUI timeValueText;
	public TextMeshProUGUI specialsText;
	public Image foregroundImage;
	public Image disableMask;
	public Image cardOverlay;
	/// <summary>
	/// Indexed by rarity in ConfigureAll, 0 for common through 4 for legendary, so it needs at
	/// least five entries; timerDiscs uses the same indices.
	/// </summary>
	public Sprite[] overlaySprites;
	public Image cardInset;
	/// <summary>
	/// Indexed 0 to 6 by faction in ConfigureAll's cardColor switch, so it needs seven entries.
	/// </summary>
	public Sprite[] insetSprites;
	public GameObject highlightObject;

	public Tooltip specialsTooltip;
	public Tooltip attackTooltip;
	public Tooltip defenseTooltip;
	public GameObject upgradeIcon;
	public GameObject normalDisplayGroup;
	public GameObject stagingTopDisplayGroup;
	public TextMeshProUGUI stagingTopNameText;
	public TextMeshProUGUI stagingTopTimeText;
	public TextMeshProUGUI stagingTopTargetsText;
	public GameObject stagingBottomDisplayGroup;
	public TextMeshProUGUI stagingBottomTimeText;
	public TextMeshProUGUI stagingBottomTargetsText;
	public GameObject centerLogo1;
	public GameObject centerLogo2;
	public GameObject topLogo;
	public GameObject bottomLogo;
	public GameObject cardBackGroup;
	public GameObject smallTimeGroup;
	public Sprite[] timerDiscs;
	public Image smallTimeDisc;
	public GameObject bigTimeGroup;
	public GameObject attackGroup;
	/// <summary>
	/// Indexed directly by the integer value of data.attackType.
	/// </summary>
	public Sprite[] attackTypeSprites;
	public Image attackIcon;
	public GameObject defenseGroup;
	public GameObject specialsGroup;
	public GameObject spellDescriptionGroup;
	public Tooltip clickToAddTooltip;
	public TextMeshProUGUI bigTimeText;

	/// <summary>
	/// The last data given to ConfigureAll or ConfigureStats; every later refresh and
	/// MakeSpecialsText reads it.
	/// </summary>
	CardData myData;
	public _2dxFX_Shiny_Reflect shiny1;
	public _2dxFX_Shiny_Reflect shiny2;
	public AnimateValue animate1;
	public AnimateValue animate2;
	/// <summary>
	/// Lets EnableShiny start only one TriggerShiny loop per component, however many times a rare
	/// card is configured.
	/// </summary>
	bool shinyStarted;
	/// <summary>
	/// Seconds TriggerShiny waits between shine replays.
	/// </summary>
	public float shinyAnimFrequency = 10;

	public Sprite[] cardBacks;
	public Image cardBackImage;
	/// <summary>
	/// Set by SetCardback for any back other than NORMAL and not cleared anywhere here; in the
	/// staging modes it hides all four logos.
	/// </summary>
	bool hideCardLogo;

	/// <summary>
	/// When not empty, this message replaces the staging time label in the two staging modes; empty
	/// means the play time is shown.
	/// </summary>
	public string showNeedsTargetsText = string.Empty;

	/// <summary>
	/// Passing null reuses myData, so a refresh after a stat change needs no argument. Values below
	/// their base show red, above it green, and equal white; for example attack 3 with baseAttack 5
	/// shows red.
	/// </summary>
	public void ConfigureStats(CardData data = null)
	{
		if (data != null)
		{
			myData = data;
		}

		attackValueText.text = myData.attack.ToString();
		if (myData.attack < myData.baseAttack)
		{
			attackValueText.color = Color.red;
		}
		else if (myData.attack > myData.baseAttack)
		{
			attackValueText.color = Color.green;
		}
		else
		{
			attackValueText.color = Color.white;
		}

		defenseValueText.text = myData.defense.ToString();
		if (myData.defense < myData.baseDefense)
		{
			defenseValueText.color = Color.red;
		}
		else if (myData.defense > myData.baseDefense)
		{
			defenseValueText.color = Color.green;
		}
		else
		{
			defenseValueText.color = Color.white;
		}

		switch (displayMode)
		{
			// STAGING_BOTTOM writes the stagingTop labels, matching ConfigureAll, where that mode
			// enables stagingTopDisplayGroup; STAGING_TOP writes the bottom group.
			case displayModes.STAGING_BOTTOM:
				stagingTopTimeText.text = myData.playTime.ToString() + "<sprite=11>";
				// With a message set, the time label is hidden rather than updated and the targets
				// label shows the message instead.
				if (showNeedsTargetsText != string.Empty)
				{
					stagingTopTargetsText.gameObject.SetActive(true);
					stagingTopTargetsText.text = showNeedsTargetsText;
					stagingTopTimeText.gameObject.SetActive(false);                    
				}
                break;
			case displayModes.STAGING_TOP:
				stagingBottomTimeText.text = myData.playTime.ToString() + "<sprite=11>";
				if (showNeedsTargetsText != string.Empty)
				{
					stagingBottomTargetsText.gameObject.SetActive(true);
					stagingBottomTargetsText.text = showNeedsTargetsText;
					stagingBottomTimeText.gameObject.SetActive(false);
				}
				break;
		}

		string s = MakeSpecialsText();

		specialsText.text = s;

		// The small disc shows the starting play time, while the big timer shows the current
		// playTime.
		timeValueText.text = myData.startingPlayTime.ToString();
		bigTimeText.text = myData.playTime.ToString();
	}

	/// <summary>
	/// Refreshes only the staging time label from myData; any mode other than STAGING_BOTTOM writes
	/// the bottom group's label.
	/// </summary>
	public void ConfigureStaging()
	{
		if (displayMode == displayModes.STAGING_BOTTOM)
		{
			stagingTopTimeText.text = myData.playTime.ToString() + "<sprite=11>";
		}
		else
		{
			stagingBottomTimeText.text = myData.playTime.ToString() + "<sprite=11>";
		}
	}

	public void ConfigureAll(CardData data)
	{
		myData = data;
		cardNameText.text = data.displayName;
		// cardClassNames is a two-dimensional table looked up by class and then rarity.
		cardTypeText.text = CardData.cardClassNames[(int)data.cardClass, (int)data.rarity];
		ConfigureStats(data);

		foregroundImage.sprite = data.unitImage;

		attackIcon.sprite = attackTypeSprites[(int)data.attackType];

		// Only ranged cards replace the attack tooltip; other attack types keep whatever text it
		// already holds.
		if(data.attackType == CardData.attackTypes.RANGED)
		{
			attackTooltip.tooltipText = "<color=white>Ranged attack:</color> this unit will deal damage to a random enemy unit each turn";
		}

		if(data.monoBonusApplied)
		{
			defenseTooltip.tooltipText = "The amount of damage this unit can take before being destroyed.\n+1 <sprite=7> for hero being the same faction.";
		}

		// Common and uncommon turn the shine off; rare and above turn it on, which also starts the
		// replay loop the first time.
		switch (data.rarity)
		{
			case CardData.cardRarities.COMMON:
				cardOverlay.sprite = overlaySprites[0];
				smallTimeDisc.sprite = timerDiscs[0];
				DisableShiny();
				break;
			case CardData.cardRarities.UNCOMMON:
				DisableShiny();
				cardOverlay.sprite = overlaySprites[1];
				smallTimeDisc.sprite = timerDiscs[1];
				//uncommon has no shiny
				break;
			case CardData.cardRarities.RARE:
				cardOverlay.sprite = overlaySprites[2];
				smallTimeDisc.sprite = timerDiscs[2];
				EnableShiny();
				break;
			case CardData.cardRarities.ULTRARARE:
				cardOverlay.sprite = overlaySprites[3];
				smallTimeDisc.sprite = timerDiscs[3];
				EnableShiny();
				break;
			case CardData.cardRarities.LEGENDARY:
				cardOverlay.sprite = overlaySprites[4];
				smallTimeDisc.sprite = timerDiscs[4];
				EnableShiny();
				break;
		}

		switch(data.cardColor)
		{
			case CardData.cardColors.DARK_ELF:
				cardInset.sprite = insetSprites[0];
				break;
			case CardData.cardColors.ATLANTEAN:
				cardInset.sprite = insetSprites[1];
				break;
			case CardData.cardColors.SPIDER_PEOPLE:
				cardInset.sprite = insetSprites[2];
				break;
			case CardData.cardColors.ORC:
				cardInset.sprite = insetSprites[3];
				break;
			case CardData.cardColors.HIGH_ELF:
				cardInset.sprite = insetSprites[4];
				break;
			case CardData.cardColors.WORDLESS:
				cardInset.sprite = insetSprites[5];
				break;
			case CardData.cardColors.NEUTRAL:
				cardInset.sprite = insetSprites[6];
				break;
		}

		//default display
		spellDescriptionGroup.SetActive(false);
		normalDisplayGroup.SetActive(true);
		stagingTopDisplayGroup.SetActive(false);
		stagingBottomDisplayGroup.SetActive(false);
		cardBackGroup.SetActive(false);
		// A targets label shows only when the mode uses that half and a message is set; for
		// example STAGING_BOTTOM with a message shows the top targets label.
		stagingTopTargetsText.gameObject.SetActive(displayMode == displayModes.STAGING_BOTTOM && showNeedsTargetsText != string.Empty);
		stagingBottomTargetsText.gameObject.SetActive(displayMode == displayModes.STAGING_TOP && showNeedsTargetsText != string.Empty);
		bool isSpell = data.cardType == CardData.cardTypes.SPELL;

		if(isSpell)
		{
			attackGroup.SetActive(false);
			defenseGroup.SetActive(false);
			specialsGroup.SetActive(false);
			spellDescriptionGroup.SetActive(true);

			// Spells show their first special's description with #targets replaced by
			// spellTargets, so a spell needs at least one special.
			string s = data.specials[0].description.Replace("#targets", "<color=white>" + data.spellTargets.ToString() + "</color>");

			spellDescriptionGroup.GetComponentInChildren<TextMeshProUGUI>().text = s;
		}
		else
		{
			if (data.noAttack)
			{
				attackGroup.SetActive(false);
			}
			else
			{
				attackGroup.SetActive(true);
			}
			
			defenseGroup.SetActive(true);
			specialsGroup.SetActive(true);
		}

		// Applies mode-specific visibility on top of the defaults above; DEAD, like NORMAL, hides
		// both timers and the upgrade icon, and MAX changes nothing further.
		switch (displayMode)
		{
			case displayModes.NORMAL:
				bigTimeGroup.SetActive(false);
				smallTimeGroup.SetActive(false);
				upgradeIcon.SetActive(false);
				if(isSpell)
				{
					spellDescriptionGroup.SetActive(true);
				}
				break;
			case displayModes.STAGING:
				if (isSpell)
				{
					spellDescriptionGroup.SetActive(true);
				}
				bigTimeGroup.SetActive(true);
				smallTimeGroup.SetActive(false);
				upgradeIcon.SetActive(false);
				break;
			case displayModes.DEAD:
				bigTimeGroup.SetActive(false);
				smallTimeGroup.SetActive(false);
				upgradeIcon.SetActive(false);
				break;
			case displayModes.DECK:
				if (isSpell)
				{
					spellDescriptionGroup.SetActive(true);
				}
				bigTimeGroup.SetActive(false);
				smallTimeGroup.SetActive(true);
				if (data.evolvable)
				{
					upgradeIcon.SetActive(true);
				}
				else
				{
					upgradeIcon.SetActive(false);
				}
				break;
			case displayModes.STORE:
				if (isSpell)
				{
					spellDescriptionGroup.SetActive(true);
				}
				if (data.evolvable)
				{
					upgradeIcon.SetActive(true);
				}
				else
				{
					upgradeIcon.SetActive(false);
				}
				bigTimeGroup.SetActive(false);
				smallTimeGroup.SetActive(true);
				// Unity's object bool check skips this when no tooltip is assigned or it has been
				// destroyed.
				if (clickToAddTooltip)
				{
					clickToAddTooltip.gameObject.SetActive(false);
				}

				break;
			case displayModes.CARDOPEN:
				if (isSpell)
				{
					spellDescriptionGroup.SetActive(true);
				}
				bigTimeGroup.SetActive(false);
				smallTimeGroup.SetActive(true);
				break;
			case displayModes.STAGING_BOTTOM:
				normalDisplayGroup.SetActive(false);
				stagingTopDisplayGroup.SetActive(true);
				stagingBottomDisplayGroup.SetActive(false);
				stagingTopTimeText.text = data.playTime.ToString() + "<sprite=11>";
				stagingTopNameText.text = data.displayName;
				cardBackGroup.SetActive(true);

				// Custom card backs hide every logo. Otherwise a screen with aspect above 1.77 (a
				// 16:9 screen is about 1.778) shows one edge logo, and narrower screens show both
				// center logos.
				if (hideCardLogo)
				{
					topLogo.SetActive(false);
					bottomLogo.SetActive(false);
					centerLogo1.SetActive(false);
					centerLogo2.SetActive(false);
				}
				else if (Camera.main.aspect > 1.77f)
				{
					bottomLogo.SetActive(false);
					topLogo.SetActive(true);
					centerLogo1.SetActive(false);
					centerLogo2.SetActive(false);
				}
				else
				{
					bottomLogo.SetActive(false);
					topLogo.SetActive(false);
					centerLogo1.SetActive(true);
					centerLogo2.SetActive(true);
                }
                break;
			case displayModes.STAGING_TOP:
				normalDisplayGroup.SetActive(false);
				stagingTopDisplayGroup.SetActive(false);
				stagingBottomDisplayGroup.SetActive(true);
				stagingBottomTimeText.text = data.playTime.ToString() + "<sprite=11>";
				cardBackGroup.SetActive(true);

				// Same logo rule as STAGING_BOTTOM, except that the wide layout uses the bottom
				// logo.
				if(hideCardLogo)
				{
					topLogo.SetActive(false);
					bottomLogo.SetActive(false);
					centerLogo1.SetActive(false);
					centerLogo2.SetActive(false);
				}
				else if (Camera.main.aspect > 1.77f)
				{
					bottomLogo.SetActive(true);
					topLogo.SetActive(false);
					centerLogo1.SetActive(false);
					centerLogo2.SetActive(false);
				}
				else
				{
					bottomLogo.SetActive(false);
					topLogo.SetActive(false);
					centerLogo1.SetActive(true);
					centerLogo2.SetActive(true);
                }
                break;
		}

	}

	public void SetHighlight(bool newHighlight)
	{
		highlightObject.SetActive(newHighlight);
	}

	/// <summary>
	/// Everything hinges on shiny1 being assigned, so after DestroyShiny both this and EnableShiny
	/// do nothing; shiny2 and animate2 are optional, while animate1 is used whenever shiny1 exists.
	/// </summary>
	void DisableShiny()
	{
		if(shiny1 != null)
		{
			shiny1.enabled = false;

			if (shiny2)
			{
				shiny2.enabled = false;
			}

			animate1.enabled = false;

			if(animate2)
			{
				animate2.enabled = false;
			}
		}
	}

	void EnableShiny()
	{
		if(shiny1 != null)
		{
			shiny1.enabled = true;

			if (shiny2)
			{
				shiny2.enabled = true;
			}

			animate1.enabled = true;

			if (animate2)
			{
				animate2.enabled = true;
			}

			// The loop starts only once; later calls just re-enable the components while the
			// running loop keeps going.
			if (!shinyStarted)
        	{
				StartCoroutine(TriggerShiny());
        	}

        	shinyStarted = true;
		}
	}

	/// <summary>
	/// Destroys the shine components and nulls the fields, so the enable and disable methods turn
	/// into no-ops.
	/// </summary>
	public void DestroyShiny()
	{
		if(shiny1)
		{
			Destroy(shiny1);
		}
		if(shiny2)
		{
			Destroy(shiny2);
		}
		if(animate1)
		{
			Destroy(animate1);
		}
		if(animate2)
		{
			Destroy(animate2);
		}
		shiny1 = null;
		shiny2 = null;
		animate1 = null;
		animate2 = null;
	}

	/// <summary>
	/// Waits shinyAnimFrequency seconds, plays the animations, then starts a fresh copy of itself.
	/// With the default of 10 it fires every 10 seconds until the object is disabled or destroyed.
	/// </summary>
	System.Collections.IEnumerator TriggerShiny()
	{
		yield return new WaitForSeconds(shinyAnimFrequency);
		animate1.Play();
		if (animate2)
		{
			animate2.Play();
		}
		StartCoroutine(TriggerShiny());
	}

	/// <summary>
	/// Builds a comma-separated list of the visible special names for the card face and also
	/// rewrites specialsTooltip with each name and description. The colour comes from the first
	/// matching flag, checked in the order debuff, buff, magic.
	/// </summary>
	public string MakeSpecialsText()
	{
		string toReturn = string.Empty;

		var s = myData.specials;

		specialsTooltip.tooltipText = string.Empty;

		for(int i = 0; i < s.Count; i++)
		{
			if (s[i].showSpecial)
			{
				string desc = s[i].description.Replace("#targets", "<color=white>" + myData.spellTargets + "</color>");

				// A separator is added only once the tooltip already has text, so hidden specials
				// never produce a leading comma. The comma takes the colour of the special at the
				// previous index, even if that one was hidden.
				if (i > 0 && specialsTooltip.tooltipText != string.Empty)
				{
					if (s[i - 1].debuff)
					{
						toReturn += "<color=red>, </color>";
					}
					else if (s[i - 1].buff)
					{
						toReturn += "<color=green>, </color>";
					}
					else if (s[i - 1].magic)
					{
						toReturn += "<#B066FF>, </color>" ;
					}
					else
					{
						toReturn += ", ";
                    }
                    specialsTooltip.tooltipText += "\n\n";
				}

				if (s[i].debuff)
				{
					toReturn += "<color=red>" + s[i].specialName + "</color>";
					specialsTooltip.tooltipText += "<color=red>" + s[i].specialName + ": " + desc + "</color> ";
				}
				else if (s[i].buff)
				{
					toReturn += "<color=green>" + s[i].specialName + "</color>";
					specialsTooltip.tooltipText += "<color=green>" + s[i].specialName + ": " + desc + "</color> ";
				}
				else if (s[i].magic)
				{
					toReturn += "<#B066FF>" + s[i].specialName + "</color>";
					specialsTooltip.tooltipText += "<#B066FF>" + s[i].specialName + " (magic ability)</color>: " + desc + " ";
				}
				else
				{
					toReturn += s[i].specialName;
					specialsTooltip.tooltipText += "<color=white>" + s[i].specialName + "</color>: " + desc + " ";
				}
			}
		}

		// An empty tooltip here means no special was shown.
		if(specialsTooltip.tooltipText == string.Empty)
		{
			specialsTooltip.tooltipText = "No special abilities";
		}

		return toReturn;
	}

	/// <summary>
	/// The array is indexed by the enum's integer value; a back other than NORMAL sets
	/// hideCardLogo, which only ConfigureAll reads.
	/// </summary>
	public void SetCardback(Deck.cardBacks cardBack)
	{
		cardBackImage.sprite = cardBacks[(int)cardBack];
		if(cardBack != Deck.cardBacks.NORMAL)
		{
			hideCardLogo = true;
		}
	}
}
