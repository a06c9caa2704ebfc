/*
 * Holds one card's CardData and applies game changes to it: countdown, damage, healing, attack and
 * defense changes, adding and removing specials, and moves to the graveyard or deck. Each change
 * is written to cardData at once. The visible update runs later in a Timing coroutine after a
 * delay, so effects can be staggered: a stat refresh through cardConfigurator and a floating
 * BubbleText made by Factory. Delayed coroutines test `this` first, because Unity treats a
 * destroyed object as false and the card may be gone by then. Specials on the card learn of events
 * through SendMessage with names such as OnDamaged, OnGraveyard, OnSpecialAdded and
 * OnSpecialRemoved, and no receiver is required.
 */
using DG.Tweening;
using MovementEffects;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class Card : MonoBehaviour, IPointerClickHandler
{
    public CardData cardData;
    public CardConfigurator cardConfigurator;
    public CardSpot currentCardSpot;
    public GameObject centerAnchor;
    public Transform cardDeathEffect;
    public _2dxFX_DesintegrationFX cardDesEffect;
    public AnimateValue cardDesAnimator;
    public _2dxFX_BurningFX cardHighlight;
    public _2dxFX_BurningFX cardHighlight2;
    public GameObject simpleHighlight;
    /// <summary>
    /// Set by Damage and Kill. Kill also sets lastDamageAmount to 0, so WasDamaged reports false
    /// after a kill.
    /// </summary>
    public Special lastDamagedBy;
    public Card lastAttacked;

    public int lastDamageAmount;

    /// <summary>
    /// This class only clears paralyzed, when a special named "Paralyzed" is removed through either
    /// RemoveSpecial overload.
    /// </summary>
    public bool paralyzed;
    public bool stunned;

    public Special[] buffs;

    /// <summary>
    /// Looks up a missing configurator or data among the children, then pushes the whole CardData
    /// to the configurator. One of each must exist in the children if the fields were not assigned.
    /// </summary>
    public void ConfigureAll()
    {
        if (cardConfigurator == null)
        {
            cardConfigurator = GetComponentInChildren<CardConfigurator>();
        }

        if (cardData == null)
        {
            cardData = GetComponentInChildren<CardData>();
        }

        cardConfigurator.ConfigureAll(cardData);
    }

    /// <summary>
    /// Runs ConfigureAll after the delay through a Timing coroutine, not at once.
    /// </summary>
    public void ConfigureAllIn(float delay)
    {
        Timing.RunCoroutine(ConfigureDelay(delay));
    }

    private IEnumerator<float> ConfigureDelay(float delay)
    {
        yield return Timing.WaitForSeconds(delay);

        this.ConfigureAll();
    }

    public void SetOwner(Player owner)
    {
        for (int i = 0; i < cardData.specials.Count; i++)
        {
            cardData.specials[i].SetOwner(owner);
        }
    }

    /// <summary>
    /// Lowers playTime by amount, clamps it at 0, and returns true only when it has reached 0.
    /// Example: playTime 2 and amount 3 gives -1, which is clamped to 0 and returns true. The
    /// display effect is scheduled in every case.
    /// </summary>
    public bool Countdown(int playerID, int amount = 1, float effectDelay = 0)
    {
        cardData.playTime -= amount;

        if (cardData.playTime < 0)
        {
            cardData.playTime = 0;
        }

        Timing.RunCoroutine(TimeEffect(playerID, effectDelay, amount));

        if (cardData.playTime == 0)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public void Damage(int amount, float effectDelay, Special wasDamagedBy) // remember: an amount of 0 is a valid target to be damaged, but a 0 damage effect will not hit
    {
        lastDamageAmount = amount;
        lastDamagedBy = wasDamagedBy;

        if (amount > 0)
        {
            // The loop walks a copy of the list because a special's OnDamaged handler may add or
            // remove specials, and changing a List during its own foreach throws.
            List<Special> tempList = new List<Special>();

            foreach (Special curSpecial in cardData.specials)
            {
                tempList.Add(curSpecial);
            }

            foreach (Special special in tempList)
            {
                special.gameObject.SendMessage("OnDamaged", SendMessageOptions.DontRequireReceiver);
            }

            // Specials were notified before this subtraction, so their handlers see the defense
            // from before the hit. This line subtracts the public lastDamageAmount, so a handler
            // that changes it also changes the damage taken. Defense is not clamped here and can
            // drop below zero.
            cardData.defense -= lastDamageAmount;

            if (wasDamagedBy.playEffects)
            {
                // The effect receives the defense right after this hit, so the delayed display
                // shows that value even if more changes land before it runs.
                Timing.RunCoroutine(DamageEffect(effectDelay, lastDamageAmount, cardData.defense));
            }
        }
    }

    /// <summary>
    /// Drops defense to 0 straight away, with no OnDamaged message and no effect, and records the
    /// source.
    /// </summary>
    public void Kill(Special wasDamagedBy)
    {
        lastDamageAmount = 0;
        lastDamagedBy = wasDamagedBy;

        cardData.defense = 0;
    }

    public bool WasDamaged()
    {
        if (lastDamageAmount > 0)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Unless overHeal is set, healing stops at maxDefense. Example: max 5, defense 3, amount 4
    /// gives stopHealAt 2, so defense becomes 5 and the bubble shows +2. If defense is already
    /// above max, stopHealAt is clamped to 0 and the heal adds nothing.
    /// </summary>
    public void Heal(int amount, float effectDelay, Special wasHealedBy, bool overHeal = false)
    {
        if (amount > 0)
        {
            if (overHeal)
            {
                cardData.defense += amount;
            }
            else
            {
                int stopHealAt = (cardData.maxDefense - cardData.defense);

                if (stopHealAt < 0)
                    stopHealAt = 0;

                if (amount > stopHealAt)
                {
                    amount = stopHealAt;
                }

                cardData.defense += amount;
            }

            if (wasHealedBy.playEffects)
            {
                Timing.RunCoroutine(HealEffect(effectDelay, amount, cardData.defense));
            }
        }
    }

    /// <summary>
    /// Attack is clamped at 0, but the bubble shows the requested amount. Example: attack 2 with
    /// amount -5 becomes 0 while the bubble shows -5.
    /// </summary>
    public void ModAttack(int amount, float effectDelay = 0f)
    {
        cardData.attack += amount;

        if (cardData.attack < 0)
        {
            cardData.attack = 0;
        }

        if (gameObject.activeInHierarchy == true) // can get error from running the effect if this card is inactive
        {
            Timing.RunCoroutine(AttackModEffect(effectDelay, amount));
        }
    }

    /// <summary>
    /// Moves current and maximum defense by the same amount with no clamping, so a buff also raises
    /// the heal cap.
    /// </summary>
    public void ModDefense(int amount, float effectDelay = 0f)
    {
        cardData.defense += amount;
        cardData.maxDefense += amount;

        if (gameObject.activeInHierarchy == true) // can get error from running the effect if this card is inactive
        {
            Timing.RunCoroutine(DefenseModEffect(effectDelay, amount));
        }
    }

    /// <summary>
    /// Sets cardData.defense to atHealth only for the ConfigureStats call, then restores the real
    /// value. This way the display matches the moment of this hit, while the game state keeps any
    /// later changes.
    /// </summary>
    IEnumerator<float> DamageEffect(float delay, int amount, int atHealth)
    {
        yield return Timing.WaitForSeconds(delay);

        if (this)
        {
            int curDefense = cardData.defense;
            cardData.defense = atHealth;

            cardConfigurator.ConfigureStats(null);

            cardData.defense = curDefense;

            BubbleNew bubble = Factory.MakeObject("BubbleText", null, true).GetComponent<BubbleNew>();
            bubble.transform.SetParent(Factory.instance.textContainer, false);
            bubble.transform.position = cardConfigurator.defenseValueText.transform.position;
            bubble.text.text = "<color=red><sprite=7> -" + amount.ToString();
        }
    }

    /// <summary>
    /// Uses the same temporary swap to atHealth as DamageEffect, so the display shows the defense
    /// right after this heal.
    /// </summary>
    IEnumerator<float> HealEffect(float delay, int amount, int atHealth)
    {
        yield return Timing.WaitForSeconds(delay);

        if (this)
        {
            int curDefense = cardData.defense;
            cardData.defense = atHealth;

            cardConfigurator.ConfigureStats(null);

            cardData.defense = curDefense;

            BubbleNew bubble = Factory.MakeObject("BubbleText", null, true).GetComponent<BubbleNew>();
            bubble.transform.SetParent(Factory.instance.textContainer, false);
            bubble.transform.position = cardConfigurator.defenseValueText.transform.position;
            bubble.text.text = "<sprite=7><color=green>+" + amount.ToString();
        }
    }

    /// <summary>
    /// Refreshes the stats and puts the bubble on the bottom staging display for player 0 and on
    /// the top one for every other ID.
    /// </summary>
    IEnumerator<float> TimeEffect(int playerID, float delay, int amount)
    {
        yield return Timing.WaitForSeconds(delay);

        if (this)
        {
            cardConfigurator.ConfigureStats(cardData);

            GameObject bubble = Factory.MakeObject("BubbleText", null, true);
            bubble.transform.SetParent(Factory.instance.textContainer, false);

            if (playerID == 0)
            {
                bubble.transform.position = cardConfigurator.stagingBottomDisplayGroup.transform.position;
            }
            else
            {
                bubble.transform.position = cardConfigurator.stagingTopDisplayGroup.transform.position;
            }

            BubbleNew bubbleText = bubble.GetComponent<BubbleNew>();

            // A positive amount means time was taken off, so it is shown with a minus sign.
            if (amount > 0)
            {
                bubbleText.text.text = "<#00FFFEFF><sprite=11>-" + amount.ToString();
            }
            else
            {
                bubbleText.text.text = "<#00FFFEFF><sprite=11>+" + amount.ToString(); ;
            }
        }
    }

    IEnumerator<float> AttackModEffect(float delay, int amount)
    {
        yield return Timing.WaitForSeconds(delay);

        if (this) // need to check validity because delayed effect may take place AFTER the card is destroyed
        {
            cardConfigurator.ConfigureStats(null);

            GameObject bubble = Factory.MakeObject("BubbleText", null, true);
            bubble.transform.SetParent(Factory.instance.textContainer, false);

            bubble.transform.position = cardConfigurator.attackValueText.transform.position;

            BubbleNew bubbleText = bubble.GetComponent<BubbleNew>();

            // A negative amount already carries its own sign, so the else branch adds no prefix.
            // Example: -2 shows as "-2".
            if (amount > 0)
            {
                bubbleText.text.text = "<color=green><sprite=8>+" + amount.ToString();
            }
            else
            {
                bubbleText.text.text = "<color=red><sprite=8>" + amount.ToString();
            }
        }
    }

    IEnumerator<float> DefenseModEffect(float delay, int amount)
    {
        yield return Timing.WaitForSeconds(delay);

        if (this)
        {
            cardConfigurator.ConfigureStats(null);

            GameObject bubble = Factory.MakeObject("BubbleText", null, true);
            bubble.transform.SetParent(Factory.instance.textContainer, false);
            bubble.transform.position = cardConfigurator.defenseValueText.transform.position;

            BubbleNew bubbleText = bubble.GetComponent<BubbleNew>();

            if (amount > 0)
            {
                bubbleText.text.text = "<sprite=7><color=green>" + amount.ToString();
            }
            else
            {
                bubbleText.text.text = "<sprite=7><color=red>" + amount.ToString();
            }
        }
    }

    /// <summary>
    /// Takes the card out of its spot, stops its particles, fades unit and spell cards, notifies
    /// specials and plays the death sound. It then puts the card in its owner's graveyard and
    /// deactivates it, either at once or after 1.25 s through HideCard. The delay lets the 0.5 s
    /// fade and the death effects finish.
    /// </summary>
    public void MoveToGraveyard(bool instant = false)
    {
        // Owner is saved before the card leaves its spot because the graveyard lookup needs it,
        // possibly in the delayed HideCard.
        int owner = currentCardSpot.player;

        currentCardSpot.remove(this);

        foreach (ParticleSystem curParticle in GetComponentsInChildren<ParticleSystem>())
        {
            curParticle.Stop();
        }

        if (!instant)
        {
            if (cardData.cardType == CardData.cardTypes.UNIT)
            {
                GetComponent<CanvasGroup>().DOFade(0f, 0.5f);

                // cardDesEffect is optional and checked first. cardDeathEffect is not checked, so
                // unit cards need it assigned.
                if (cardDesEffect)
                {
                    cardDesEffect.enabled = true;
                    cardDesAnimator.Play();
                }

                cardDeathEffect.gameObject.SetActive(true);
            }
            else if (cardData.cardType == CardData.cardTypes.SPELL)
            {
                GetComponent<CanvasGroup>().DOFade(0f, 0.5f);
            }
        }

        // Specials hear OnGraveyard on both paths, before the card has been added to the graveyard
        // spot.
        NotifySpecials("OnGraveyard");

        if (!instant)
        {
            PlayDeathSound();
        }

        if (instant)
        {
            CardSpot grave = CardSpots.instance.Get(owner, CardSpot.types.GRAVEYARD, false);
            grave.add(this, true);
            gameObject.SetActive(false);
        }
        else
        {
            Timing.RunCoroutine(HideCard(owner, 1.25f));
        }
    }

    public void MoveToDeck(bool instant = false)
    {
        CardSpots.instance.MoveToDeck(currentCardSpot, instant);
    }

    /// <summary>
    /// Places the card in the given player's graveyard and deactivates it after the delay, unless
    /// the card was destroyed first.
    /// </summary>
    IEnumerator<float> HideCard(int playerID, float delay)
    {
        yield return Timing.WaitForSeconds(delay);

        if (this)
        {
            CardSpot grave = CardSpots.instance.Get(playerID, CardSpot.types.GRAVEYARD, false);
            grave.add(this, true);
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Sends the message to every special currently on the card. A missing handler is ignored.
    /// </summary>
    public void NotifySpecials(string message)
    {
        foreach (Special curSpecial in cardData.specials)
        {
            curSpecial.gameObject.SendMessage(message, SendMessageOptions.DontRequireReceiver);
        }
    }

    public bool HasSpecial(string specialName)
    {
        for (int i = 0; i < cardData.specials.Count; i++)
        {
            if (cardData.specials[i].specialName == specialName)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Matches by specialName, not by reference, so any special with the same name counts.
    /// </summary>
    public bool HasSpecial(Special special)
    {
        for (int i = 0; i < cardData.specials.Count; i++)
        {
            if (cardData.specials[i].specialName == special.specialName)
            {
                return true;
            }
        }

        return false;
    }

    public bool HasMagicSpecial()
    {
        for (int i = 0; i < cardData.specials.Count; i++)
        {
            if (cardData.specials[i].magic)
            {
                return true;
            }
        }

        return false;
    }

    public bool HasDebuff()
    {
        for (int i = 0; i < cardData.specials.Count; i++)
        {
            if (cardData.specials[i].debuff)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Removes only the first special with this name and returns whether one was found. The
    /// paralyzed flag is cleared even when no such special exists. This overload takes the special
    /// out of the list before sending OnSpecialRemoved, so the handler no longer finds it there.
    /// The break also ends the loop over the list it just changed.
    /// </summary>
    public bool RemoveSpecial(string specialName, bool destroySpecial = true)
    {
        bool removedSpecial = false;

        if (specialName == "Paralyzed")
        {
            paralyzed = false;
        }

        for (int i = 0; i < cardData.specials.Count; i++)
        {
            Special special = cardData.specials[i];
            if (special.specialName == specialName)
            {
                MyUtils.Log("Removing special " + specialName + " from card " + cardData.cardName, false);
                cardData.specials.Remove(special);
                special.gameObject.SendMessage("OnSpecialRemoved", SendMessageOptions.DontRequireReceiver);
                removedSpecial = true;

                if (destroySpecial)
                {
                    Destroy(special.gameObject);
                }

                break;
            }
        }

        return removedSpecial;
    }

    /// <summary>
    /// Removes at most one instance of each of these six named debuffs, then refreshes the stats
    /// after 0.5 s.
    /// </summary>
    public void RemoveDebuffs()
    {
        RemoveSpecial("Wounded", true);
        RemoveSpecial("Burning", true);
        RemoveSpecial("Poisoned", true);
        RemoveSpecial("Paralyzed", true);
        RemoveSpecial("Corroded", true);
        RemoveSpecial("Stunned", true);

        RefreshIn(0.5f);
    }

    /// <summary>
    /// Sends OnSpecialRemoved before taking the special out of the list, so its handler still sees
    /// it on the card. The special is not checked for membership first.
    /// </summary>
    public void RemoveSpecial(Special special, bool destroySpecial = true)
    {
        if (special.specialName == "Paralyzed")
        {
            paralyzed = false;
        }

        special.gameObject.SendMessage("OnSpecialRemoved", SendMessageOptions.DontRequireReceiver);
        cardData.specials.Remove(special);

        if (destroySpecial)
        {
            Destroy(special.gameObject);
        }
    }

    /// <summary>
    /// Walks backwards so removals do not shift entries that are still to be visited. No
    /// OnSpecialRemoved message is sent here. Returns true if anything was removed.
    /// </summary>
    public bool ClearSpecials(bool onlyMagic)
    {
        bool removedSpecial = false;

        for (int i = cardData.specials.Count - 1; i >= 0; i--)
        {
            Special special = cardData.specials[i];

            // Equivalent to `!onlyMagic || special.magic`: either every special is removed, or
            // only the magic ones.
            if ((onlyMagic && special.magic) || !onlyMagic)
            {
                removedSpecial = true;
                cardData.specials.Remove(special);
                Destroy(special.gameObject);
            }
        }

        return removedSpecial;
    }

    public void ClearIntrinsicSpecials()
    {
        for (int i = cardData.specials.Count - 1; i >= 0; i--)
        {
            Special special = cardData.specials[i];

            // Removes Guarded whatever its flags, plus every special that is neither buff nor
            // debuff, except Frenzy. Example: a Frenzy that is not a buff stays, while Guarded
            // goes even if marked as a buff. Destroy runs after 0.5 s.
            if (special.specialName == "Guarded" || (!special.debuff && !special.buff && special.specialName != "Frenzy"))
            {
                cardData.specials.Remove(special);
                Destroy(special.gameObject, 0.5f);
            }
        }
    }

    public void StopParticles()
    {
        foreach (ParticleSystem curParticle in GetComponentsInChildren<ParticleSystem>())
        {
            curParticle.Stop();
        }
    }

    public void AddSpecial(Special special)
    {
        cardData.specials.Add(special);

        // The special is reparented under the CardData object, and OnSpecialAdded is sent only
        // after it is in the list.
        special.transform.SetParent(cardData.transform);
        special.gameObject.SendMessage("OnSpecialAdded", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Rebuilds the tooltip text before reading it, so the text reflects the current specials.
    /// </summary>
    public string GetSpecialsText()
    {
        cardConfigurator.MakeSpecialsText();

        return cardConfigurator.specialsTooltip.tooltipText;
    }

    public void FadeIn()
    {
        // Finishes any running tween on the group, such as a fade-out, so it does not fight the
        // new fade-in.
        GetComponent<CanvasGroup>().DOComplete();
        GetComponent<CanvasGroup>().DOFade(1f, 0.35f);
    }

    /// <summary>
    /// Acts on left clicks only. When a CollectionViewer exists, a click routes to the combiner or
    /// the collection viewer, depending on the spot type. Otherwise a card in a GENERIC spot goes
    /// to the draft picker if one exists. Any other click does nothing.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            if (CollectionViewer.instance && currentCardSpot != null)
            {
                if (currentCardSpot.type == CardSpot.types.COMBINER)
                {
                    CardCombiner.instance.CardClicked(this);
                }
                else if (currentCardSpot.type == CardSpot.types.COLLECTION)
                {
                    CollectionViewer.instance.CardClicked(this);
                }
            }
            else if (currentCardSpot != null && currentCardSpot.type == CardSpot.types.GENERIC && DraftPickerDialog.instance)
            {
                DraftPickerDialog.instance.CardClicked(this);
            }
        }
    }

    public void Highlight() // see also: ShowCardHighlights in CardSpot.cs
    {
        // When cardHighlight is assigned, cardHighlight2 is used with it and must be assigned too.
        // Without it, the plain highlight object is shown instead.
        if (cardHighlight)
        {
            cardHighlight.enabled = true;
            cardHighlight2.enabled = true;
        }
        else
        {
            simpleHighlight.SetActive(true);
        }
    }

    public void Unhighlight()
    {
        if (cardHighlight)
        {
            cardHighlight.enabled = false;
            cardHighlight2.enabled = false;
        }
        else
        {
            simpleHighlight.SetActive(false);
        }
    }

    /// <summary>
    /// RefreshIn redraws only the stats. RefreshAllIn redraws the whole card from cardData.
    /// </summary>
    public void RefreshIn(float delay)
    {
        Timing.RunCoroutine(RefreshDelay(delay));
    }

    public void RefreshAllIn(float delay = 0f)
    {
        Timing.RunCoroutine(RefreshAllDelay(delay));
    }

    private IEnumerator<float> RefreshDelay(float delay)
    {
        yield return Timing.WaitForSeconds(delay);

        if (this && cardConfigurator)
        {
            cardConfigurator.ConfigureStats(null);
        }
    }

    IEnumerator<float> AddStatus(Card target, Special whichSpecial)
    {
        yield return Timing.WaitForSeconds(0.5f);

        target.cardConfigurator.ConfigureStats(null);
    }

    private IEnumerator<float> RefreshAllDelay(float delay)
    {
        yield return Timing.WaitForSeconds(delay);

        cardConfigurator.ConfigureAll(cardData);
    }

    public void RefreshSpecial(Special whichSpecial, float delay)
    {
        Timing.RunCoroutine(RefreshSpecialDelay(whichSpecial, delay));
    }

    /// <summary>
    /// After the delay, refreshes the stats and then asks the special to show its effects, if the
    /// special still exists.
    /// </summary>
    private IEnumerator<float> RefreshSpecialDelay(Special whichSpecial, float delay)
    {
        yield return Timing.WaitForSeconds(delay);

        if (this)
        {
            cardConfigurator.ConfigureStats(null);

            if (whichSpecial)
            {
                whichSpecial.SendMessage("ShowEffects", SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    public void BubbleText(string text, float delay)
    {
        Timing.RunCoroutine(Bubble(text, delay));
    }

    /// <summary>
    /// Shows the text at centerAnchor after the delay, unless the card was destroyed first.
    /// </summary>
    IEnumerator<float> Bubble(string text, float delay)
    {
        yield return Timing.WaitForSeconds(delay);

        if (this)
        {
            GameObject bubbleText = Factory.MakeText(text);
            bubbleText.transform.position = centerAnchor.transform.position;
        }
    }

    public void PlayEntrySound()
    {
        // Loads the sound by name on first use and caches it in cardData. An empty name means the
        // card has no entry sound.
        if (cardData.entrySound == null && cardData.entrySoundName != string.Empty)
        {
            cardData.entrySound = BundleLoader.LoadSound(cardData.entrySoundName);
        }

        if (cardData.entrySound)
        {
            SoundPlayer.instance.Play(cardData.entrySound, cardData.entrySoundVolume, overrideMaxVolume: true);
        }
    }

    public void PlayDeathSound()
    {
        if (cardData.deathSound == null && cardData.deathSoundName != string.Empty)
        {
            cardData.deathSound = BundleLoader.LoadSound(cardData.deathSoundName);
        }

        if (cardData.deathSound)
        {
            SoundPlayer.instance.Play(cardData.deathSound, cardData.deathSoundVolume, overrideMaxVolume: true);
        }
    }

    /// <summary>
    /// Unloads the image and sound assets and nulls the references. A later PlayEntrySound or
    /// PlayDeathSound reloads its sound by name.
    /// </summary>
    public void CleanUp()
    {
        if (cardData.unitImage != null)
        {
            Resources.UnloadAsset(cardData.unitImage);
        }

        cardData.unitImage = null;

        if (cardData.entrySound != null)
        {
            Resources.UnloadAsset(cardData.entrySound);
        }

        cardData.entrySound = null;

        if (cardData.deathSound != null)
        {
            Resources.UnloadAsset(cardData.deathSound);
        }

        cardData.deathSound = null;
    }
}
