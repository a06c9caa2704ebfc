/*
 * Runs card, hero and equipment specials one at a time on a held battle and checks what each does
 * to defense, attack, specials and spots. Every test opens a Session on its own Files, calls
 * Battle.Held and fixes Random.seed so random picks repeat. It then places cards by name, where
 * player 1 is Player.instance's side and player 0 the opponent's. A special is configured and
 * attached with Add, or built as a general's with Hero, then run through Battle.Process, Instant
 * or a notice such as OnCardEnteredPlay. Buffs and debuffs come from Prefab templates that Copy
 * and the specials clone onto cards, and Defenses and Lost turn before-and-after snapshots into
 * the damage each card took.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

// The card, hero and equipment specials BattleTests does not reach, each run as a battle step runs it (Process, or the
// notice GamePlayer sends: OnAttack, OnDamaged, OnCardEnteredPlay...), on cards put on the board of a held battle.
public class SpecialsTests
{
    // A special of the given kind set up and added to a card as a special the battle gives it (OnSpecialAdded).
    static T Add<T>(Card card, string name, Action<T> set = null, bool passive = false) where T : Component
    {
        // Make is given the passive flag; set runs before AddSpecial, so the special joins the
        // card already configured.
        T behaviour = Battle.Make<T>(name, passive);
        set?.Invoke(behaviour);
        card.AddSpecial(behaviour.GetComponent<Special>());
        // The owner follows the side of the card's spot, so the card must already be placed; 1
        // gives Player.instance and any other value the opponent.
        card.SetOwner(card.currentCardSpot.player == 1 ? Player.instance : Player.opponentInstance);
        // Half a second lets the card react to the new special, so an aura such as Champion has
        // already changed its neighbours when Add returns.
        Engine.Run(0.5f);
        return behaviour;
    }

    // A buff or debuff kept out of play as a prefab the specials copy.
    static Special Prefab<T>(string name, bool debuff = true) where T : Component
    {
        Special special = Battle.Make<T>(name).GetComponent<Special>();
        // Exactly one of debuff and buff ends up true.
        special.debuff = debuff;
        special.buff = !debuff;
        return special;
    }

    // A copy of such a prefab given to a card, as the specials that hand on a buff or debuff do.
    static Special Copy(Special prefab, Card card)
    {
        // Each card gets its own clone and the prefab itself never enters play, so it can be
        // copied again after a card loses its copy.
        Special special = UnityEngine.Object.Instantiate(prefab);
        card.AddSpecial(special);
        Engine.Run(0.5f);
        return special;
    }

    // A hero special of the opponent's general (player 0).
    static Special Hero<T>(string name, Action<T> set) where T : Component
    {
        // Unlike Add, the special is put on no card; only its owner is set, and set may not be
        // null here.
        T behaviour = Battle.Make<T>(name);
        set(behaviour);
        Of(behaviour).SetOwner(Player.opponentInstance);
        return Of(behaviour);
    }

    static Special Of(Component behaviour) { return behaviour.GetComponent<Special>(); }

    /// <summary>
    /// Process is called with true and followed by one second; the tests use this for a debuff's
    /// tick, an Aegis step or a Bomb fired directly.
    /// </summary>
    static void Instant(Component behaviour) { Of(behaviour).Process(true); Engine.Run(1f); }

    static int[] Defenses(params Card[] cards) { return cards.Select(x => x.cardData.defense).ToArray(); }

    /// <summary>
    /// Pairs the snapshot with current defenses by position, before minus after: before {20, 20,
    /// 20} and now {18, 19, 20} give {2, 1, 0}, and a heal shows as a negative number.
    /// </summary>
    static int[] Lost(int[] before, params Card[] cards) { return before.Zip(Defenses(cards), (b, a) => b - a).ToArray(); }

    // A basic attack as the ATTACK phase runs it: the attack, then OnAttack to the attacker and OnAttacked to its target.
    static void Attack(Card attacker)
    {
        Card target = CardSpots.instance.GetOpposingCard(attacker);
        // The target is looked up before the attack resolves; the card's first special is taken as
        // its basic attack.
        attacker.cardData.specials[0].Process(false);
        attacker.NotifySpecials("OnAttack");
        // An empty opposing spot gives no target, so only the attacker is notified.
        if (target) target.NotifySpecials("OnAttacked");
        Engine.Run(1.5f);
    }

    /// <summary>
    /// Returns every play spot of the side, full or empty, which is why callers filter with isFull.
    /// </summary>
    static List<CardSpot> PlaySpots(int player) { return CardSpots.instance.GetSpots(player, CardSpot.types.PLAY); }

    // Damage to several cards: Bomb and its splash, Blast on every enemy (and the general past an empty spot),
    // BreathAttack on the opposing card and its neighbours, Burn and IgniteAll leaving Burning that hurts each turn,
    // Downpour washing it off, DestroyTargets, Confuse turning a card's attack on its neighbours, DestroyAll.
    [Fact]
    public void AreaDamageSpecialsHitTheirTargetsInABattleStep()
    {
        using (var files = new Files())
        using (new Session(prefsFile: files.Prefs, dataFile: files.Data))
        {
            Battle.Held();
            // A fixed seed makes the random picks (Bomb's spot, Burn's card, the card
            // DestroyTargets takes) the same on every run.
            UnityEngine.Random.seed = 9;
            Card warden = Battle.Place(1, CardSpot.types.PLAY, "Grove Warden");
            Card spearman = Battle.Place(1, CardSpot.types.PLAY, "Reef Spearman");
            Card chieftain = Battle.Place(1, CardSpot.types.PLAY, "Tusk Chieftain");
            Card[] enemies = { warden, spearman, chieftain };
            // Twenty defense keeps every enemy alive through the whole sequence until
            // DestroyTargets, so each loss can be read directly.
            foreach (Card enemy in enemies) enemy.cardData.defense = enemy.cardData.maxDefense = 20;
            Card shade = Battle.Place(0, CardSpot.types.PLAY, "Hollow Shade");

            int[] before = Defenses(enemies);
            // Bomb deals exactly 2, with no blocking specials and two empty effect slots, so only
            // its damage is left to check.
            Instant(Add<Special_Bomb>(shade, "Bomb", x => { x.minDamage = x.maxDamage = 2; x.blockingSpecials = new List<Special>(); Of(x).targetEffectPrefabs = new EffectGroup[2]; }));
            int[] lost = Lost(before, enemies);
            int hit = Array.IndexOf(lost, 2);
            // The card that lost 2 is the one hit; its neighbours take 1 and the rest 0, so a hit
            // at index 1 expects {1, 2, 1} and one at index 0 expects {2, 1, 0}.
            Assert.Equal(Enumerable.Range(0, 3).Select(i => i == hit ? 2 : Math.Abs(i - hit) == 1 ? 1 : 0), lost);

            // Four shades now face three enemies, so the last one, back, has no card opposite it
            // (the row has four spots, as checked later).
            Card blaster = Battle.Place(0, CardSpot.types.PLAY, "Hollow Shade");
            Battle.Place(0, CardSpot.types.PLAY, "Hollow Shade");
            Card back = Battle.Place(0, CardSpot.types.PLAY, "Hollow Shade");
            before = Defenses(enemies);
            int health = Player.instance.health;
            // Blast hits each enemy for 1 and, with targetEnemyHero set, Player.instance also
            // loses 1 through the empty spot.
            Battle.Process(Of(Add<Special_Blast>(back, "Blast", x => { x.targetEnemyHero = true; x.negatePrefabs = new List<Special>(); })));
            Assert.Equal(new[] { 1, 1, 1 }, Lost(before, enemies));
            Assert.Equal(health - 1, Player.instance.health);

            Special burning = Prefab<Special_Burning>("Burning");
            before = Defenses(enemies);
            // The blaster, second on its side, faces the spearman, whose neighbours are the other
            // two, so the splash gives all three 1 and Burning; Burning is removed after, so Burn
            // and IgniteAll start from none.
            Battle.Process(Of(Add<Special_BreathAttack>(blaster, "Breath", x => { x.splashDamage = true; x.minDamage = x.maxDamage = 1; x.targetDebuffPrefab = burning; x.protectionSpecials = new Special[0]; })));
            Assert.Equal(new[] { 1, 1, 1 }, Lost(before, enemies));
            Assert.All(enemies, x => Assert.True(x.HasSpecial("Burning")));
            foreach (Card enemy in enemies) enemy.RemoveSpecial("Burning");

            before = Defenses(enemies);
            Battle.Process(Of(Add<Special_Burn>(shade, "Burn", x => x.targetDebuffPrefab = burning)));
            // Burn hits one card for 1, and only that card is set burning.
            Assert.Equal(1, Lost(before, enemies).Sum());
            Assert.Single(enemies, x => x.HasSpecial("Burning"));
            before = Defenses(enemies);
            Battle.Process(Of(Add<Special_IgniteAll>(shade, "Ignite", x => x.targetDebuffPrefab = burning)));
            Assert.Equal(new[] { 1, 1, 1 }, Lost(before, enemies));
            // IgniteAll gives each enemy 1 damage, yet the card Burn already set holds a single
            // Burning, not two.
            Assert.All(enemies, x => Assert.Single(x.cardData.specials, s => s.specialName == "Burning"));
            before = Defenses(enemies);
            // Each Burning run once costs its card 1, so the debuff does damage on its own.
            foreach (Card enemy in enemies) Instant(enemy.cardData.specials.First(x => x.specialName == "Burning"));
            Assert.Equal(new[] { 1, 1, 1 }, Lost(before, enemies));

            // The shade is set burning and ticked, so Downpour has to wash its own side as well as
            // the enemies while dealing them 1.
            Instant(Copy(burning, shade));
            before = Defenses(enemies);
            Battle.Process(Of(Add<Special_Downpour>(blaster, "Downpour", x => x.rainEffectPrefab = new GameObject("Rain"))));
            Assert.Equal(new[] { 1, 1, 1 }, Lost(before, enemies));
            Assert.DoesNotContain(enemies.Append(shade), x => x.HasSpecial("Burning"));

            Battle.Process(Of(Add<Special_DestroyTargets>(shade, "Destroy", x => x.numTargets = 1)));
            // numTargets 1 destroys exactly one enemy, whichever the seed picks.
            Assert.Single(enemies, x => x.cardData.defense <= 0);

            // Confuse: the opposing Tusk Chieftain's 4 attack lands on its neighbours (armour takes 1 off)
            CardSpots.instance.ClearCards();
            warden = Battle.Place(1, CardSpot.types.PLAY, "Grove Warden");
            spearman = Battle.Place(1, CardSpot.types.PLAY, "Reef Spearman");
            chieftain = Battle.Place(1, CardSpot.types.PLAY, "Tusk Chieftain");
            Card bulwark = Battle.Place(1, CardSpot.types.PLAY, "Coral Bulwark");
            Battle.Place(0, CardSpot.types.PLAY, "Hollow Shade");
            Battle.Place(0, CardSpot.types.PLAY, "Hollow Shade");
            // Third on its side, the confuser faces the chieftain, whose neighbours are the
            // spearman and the bulwark.
            Card confuser = Battle.Place(0, CardSpot.types.PLAY, "Hollow Shade");
            before = Defenses(warden, spearman, chieftain, bulwark);
            Instant(Add<Special_Confuse>(confuser, "Confuse"));
            Assert.Equal(new[] { 0, 4, 0, 4 - 1 }, Lost(before, warden, spearman, chieftain, bulwark));

            // DestroyAll: every card in play and staging to the graveyard, 5 damage to its own general
            Battle.Place(1, CardSpot.types.STAGING, "Spark Bolt");
            health = Player.opponentInstance.health;
            // The health read above is the opponent general's, which is the confuser's own side.
            Battle.Process(Of(Add<Special_DestroyAll>(confuser, "Cataclysm")));
            // Two more seconds let every card finish moving to its graveyard before the rows are
            // counted.
            Engine.Run(2f);
            foreach (int player in new[] { 0, 1 })
            foreach (var type in new[] { CardSpot.types.PLAY, CardSpot.types.STAGING })
                Assert.Equal(0, CardSpots.GetFullCount(CardSpots.instance.GetSpots(player, type)));
            Assert.Equal(health - 5, Player.opponentInstance.health);
        }
    }

    // Single-target bolts and hero attacks: Vanguard (the first enemy, else the general), Vengeant_Strike (the last
    // enemy, twice when hurt), Attack_Hero (the top two spots, with debuffs), Ranged_Hero (the strongest, bonus on high
    // attack), PrismaticRay (debuffs), Wounded, DebuffBolt (extra damage on a debuffed card, heals for it), WeakenBolt,
    // DrainMagic (takes a magic special), ClomAttack (by its general's health), Devour.
    [Fact]
    public void BoltsAndHeroAttacksHitTheirTargetsInABattleStep()
    {
        using (var files = new Files())
        using (new Session(prefsFile: files.Prefs, dataFile: files.Data))
        {
            Battle.Held();
            UnityEngine.Random.seed = 9;
            Card warden = Battle.Place(1, CardSpot.types.PLAY, "Grove Warden");
            Card chieftain = Battle.Place(1, CardSpot.types.PLAY, "Tusk Chieftain");
            Card[] enemies = { warden, chieftain };
            foreach (Card enemy in enemies) enemy.cardData.defense = enemy.cardData.maxDefense = 20;
            Card brawler = Battle.Place(0, CardSpot.types.PLAY, "Tusk Brawler");
            Card tyrant = Battle.Place(0, CardSpot.types.PLAY, "Sky Tyrant");

            int[] before = Defenses(enemies);
            Special vanguard = Of(Add<Special_Vanguard>(brawler, "Vanguard"));
            Battle.Process(vanguard);
            // Vanguard deals its card's attack, 3 for the brawler, to the first enemy only; the
            // last step of this test shows the same value taken from the general.
            Assert.Equal(new[] { 3, 0 }, Lost(before, enemies));

            before = Defenses(enemies);
            Special vengeance = Of(Add<Special_Vengeant_Strike>(tyrant, "Vengeance", x => x.damageMin = x.damageMax = 1));
            // At full defense the strike hits the last enemy once for 1; with the tyrant hurt to 2
            // it hits twice, so the chieftain loses 1 + 2 = 3.
            Battle.Process(vengeance);
            tyrant.cardData.defense = 2;
            Battle.Process(vengeance);
            Assert.Equal(new[] { 0, 3 }, Lost(before, enemies));

            before = Defenses(enemies);
            Special poisoned = Prefab<Special_Poisoned>("Poisoned");
            // Cleave hits both enemies for its attack of 2 and poisons them.
            Battle.Process(Hero<Special_Attack_Hero>("Cleave", x => { x.attackValue = 2; x.twoTargets = true; x.targetDebuffPrefabs = new[] { poisoned }; x.protectionSpecials = new Special[0]; }));
            Assert.Equal(new[] { 2, 2 }, Lost(before, enemies));
            Assert.All(enemies, x => Assert.True(x.HasSpecial("Poisoned")));

            before = Defenses(enemies);
            // targetStrongest picks the chieftain (attack 4 against the warden's 1), and its high
            // attack adds the bonus: 1 + 1.
            Battle.Process(Hero<Special_Ranged_Hero>("Volley", x => { x.damageMax = 1; x.targetStrongest = true; x.highAttackDmgBonus = 1; x.protectionSpecials = new Special[0]; }));
            Assert.Equal(new[] { 0, 1 + 1 }, Lost(before, enemies));

            before = Defenses(enemies);
            Special wounded = Prefab<Special_Wounded>("Wounded");
            Battle.Process(Of(Add<Special_PrismaticRay>(brawler, "Prism", x => { x.numTargets = 2; x.targetDebuffPrefabs = new[] { wounded }; })));
            Assert.Equal(new[] { 1, 1 }, Lost(before, enemies));
            Assert.All(enemies, x => Assert.True(x.HasSpecial("Wounded")));
            before = Defenses(enemies);
            Instant(warden.cardData.specials.First(x => x.specialName == "Wounded"));
            // Only the warden's own Wounded is run here, and it costs 1.
            Assert.Equal(new[] { 1, 0 }, Lost(before, enemies));

            // DebuffBolt on the only enemy, already Wounded: 1 + 2, and its card heals by as much
            CardSpots.instance.ClearCards();
            warden = Battle.Place(1, CardSpot.types.PLAY, "Grove Warden");
            warden.cardData.defense = warden.cardData.maxDefense = 20;
            Copy(wounded, warden);
            brawler = Battle.Place(0, CardSpot.types.PLAY, "Tusk Brawler");
            brawler.cardData.defense = 1;
            // The warden already wears Wounded, so Hex deals 1 + 2 = 3; healing 3 from 1 would
            // give 4, but the brawler stops at 2, its full defense.
            Battle.Process(Of(Add<Special_DebuffBolt>(brawler, "Hex", x => { x.targetDebuffPrefab = wounded; x.hasDebuffExtraDamage = 2; x.healForDamage = true; x.protectionSpecials = new Special[0]; })));
            Assert.Equal(20 - 3, warden.cardData.defense);
            Assert.Equal(2, brawler.cardData.defense);

            // Sap takes 1 attack and 1 defense from the warden, and its drain leaves the brawler
            // full.
            Battle.Process(Of(Add<Special_WeakenBolt>(brawler, "Sap", x => x.drainHealthBuff = 5)));
            Assert.Equal(1 - 1, warden.cardData.attack);
            Assert.Equal(20 - 4, warden.cardData.defense);
            Assert.Equal(brawler.cardData.maxDefense, brawler.cardData.defense);

            Special ward = Of(Add<Special_StaticField>(warden, "Ward"));
            ward.magic = true;
            int maxDefense = brawler.cardData.maxDefense;
            // Siphon strips the magic Ward, hits for 1 (16 to 15) and raises the brawler's max
            // defense by 2.
            Battle.Process(Of(Add<Special_DrainMagic>(brawler, "Siphon")));
            Assert.False(warden.HasSpecial("Ward"));
            Assert.Equal(20 - 5, warden.cardData.defense);
            Assert.Equal(maxDefense + 2, brawler.cardData.maxDefense);

            int health = Player.opponentInstance.health;
            Battle.Process(Of(Add<Special_ClomAttack>(brawler, "Clom")));
            // Clom deals a tenth of its own general's health, at least 1, and gives it to that
            // general: 30 health gives 3, while 5 gives 0.5, which is cut to 0 and raised to 1.
            int clom = Math.Max(1, (int)(0.1f * health));
            Assert.Equal(20 - 5 - clom, warden.cardData.defense);
            Assert.Equal(health + clom, Player.opponentInstance.health);

            int attack = brawler.cardData.attack;
            Battle.Process(Of(Add<Special_Devour>(brawler, "Devour")));
            // The devoured warden needs time to leave its spot; the brawler gains 2 attack and 4
            // more max defense, on top of Siphon's 2.
            Engine.Run(2f);
            Assert.Equal(0, CardSpots.GetFullCount(PlaySpots(1)));
            Assert.Equal(attack + 2, brawler.cardData.attack);
            Assert.Equal(maxDefense + 2 + 4, brawler.cardData.maxDefense);

            // with no enemy left, Vanguard hits the general
            health = Player.instance.health;
            Battle.Process(Of(Add<Special_Vanguard>(brawler, "Vanguard")));
            // Player.instance is the general across from the brawler, and it loses the brawler's
            // current attack, already raised by Devour.
            Assert.Equal(health - brawler.cardData.attack, Player.instance.health);
        }
    }

    // Buffs and auras: Buff, BuffOnEntry, Champion and Champion_Hero on entering allies, Hellfire (allies +1, enemies
    // debuffed), Miasma, Intimidate and its Intimidated debuff, Wolfpack, Guard, Spellweaver, BattleDrums, StaticField,
    // Overdrive lasting one step, BuffDebuffAll on every card.
    [Fact]
    public void BuffsAndAurasActInABattleStep()
    {
        using (var files = new Files())
        using (new Session(prefsFile: files.Prefs, dataFile: files.Data))
        {
            // The GamePlayer returned is used to summon cards, choose the side they enter on and
            // read battleDrums.
            GamePlayer game = Battle.Held();
            UnityEngine.Random.seed = 9;
            Card warden = Battle.Place(1, CardSpot.types.PLAY, "Grove Warden");
            Card spearman = Battle.Place(1, CardSpot.types.PLAY, "Reef Spearman");

            Add<Special_Champion>(warden, "Champion", x => x.attackBonus = 1);
            // Champion raises its neighbour from 2 to 3, but not itself.
            Assert.Equal(2 + 1, spearman.cardData.attack);
            Assert.Equal(1, warden.cardData.attack);
            Special inspired = Prefab<Special_StaticField>("Inspired", false);
            // Rally gives a fixed +1 and Inspired to the warden; with randomBuffs empty, only
            // buffPrefab is handed on.
            Battle.Process(Of(Add<Special_Buff>(spearman, "Rally", x => { x.buffAttackMin = x.buffAttackMax = 1; x.buffPrefab = inspired; x.randomBuffs = new List<Special>(); })));
            Assert.Equal(1 + 1, warden.cardData.attack);
            Assert.True(warden.HasSpecial("Inspired"));

            Special blessed = Prefab<Special_StaticField>("Blessed", false);
            Add<Special_BuffOnEntry>(spearman, "Blessing", x => { x.possibleBuffs = new[] { blessed }; x.minAtkBuff = x.maxAtkBuff = 1; });
            Special banner = Battle.Make<Special_Champion_Hero>("Banner").GetComponent<Special>();
            banner.GetComponent<Special_Champion_Hero>().healthBonus = 2;
            banner.SetOwner(Player.instance);
            // The banner is added to the local player's hero so that cards entering on that side
            // get its health bonus; it is taken off again below.
            Player.instance.selectedHero.heroSpecials.Add(banner);
            Special intimidated = Prefab<Special_Intimidated>("Intimidated");
            Special poisoned = Prefab<Special_Poisoned>("Poisoned");
            Add<Special_Hellfire>(warden, "Hellfire", x => { x.debuffPrefab = intimidated; x.protectionSpecials = new Special[0]; });
            Add<Special_Miasma>(spearman, "Miasma", x => x.debuffPrefab = poisoned);

            // playerTurn picks the side SummonCard fills: 1 here, 0 below.
            game.playerTurn = 1;
            Card ally = game.SummonCard(Factory.GetCardData("Tusk Brawler"), false);
            Engine.Run(1f);
            Assert.Equal(3 + 1 + 1 + 1, ally.cardData.attack); // Champion, BuffOnEntry, Hellfire
            Assert.True(ally.HasSpecial("Blessed"));
            // The brawler's defense of 2 gets the banner's 2, and Miasma poisons only enemies.
            Assert.Equal(2 + 2, ally.cardData.defense);
            Assert.False(ally.HasSpecial("Poisoned"));
            game.playerTurn = 0;
            Card enemy = game.SummonCard(Factory.GetCardData("Night Rider"), false);
            Engine.Run(1f);
            // The rider entering the other side is hit by Hellfire's Intimidated (4 - 2) and by
            // Miasma's poison, and its defense is left at 5.
            Assert.Equal(4 - 2, enemy.cardData.attack);
            Assert.True(enemy.HasSpecial("Intimidated") && enemy.HasSpecial("Poisoned"));
            Assert.Equal(5, enemy.cardData.defense);
            Player.instance.selectedHero.heroSpecials.Remove(banner);

            // Intimidate: the opposing card loses 2 attack until the next step of its card
            CardSpots.instance.ClearCards();
            Card opposite = Battle.Place(1, CardSpot.types.PLAY, "Tusk Chieftain");
            Card intimidator = Battle.Place(0, CardSpot.types.PLAY, "Hollow Shade");
            Special intimidate = Of(Add<Special_Intimidate>(intimidator, "Intimidate", x => { x.intimidatePrefab = intimidated; x.protectionSpecials = new Special[0]; }));
            // The notice applies Intimidated at once; running the intimidator's own step then
            // gives the attack back and removes the debuff.
            intimidator.NotifySpecials("PreOpponentProcessTurn");
            Assert.Equal(4 - 2, opposite.cardData.attack);
            Battle.Process(intimidate);
            Assert.Equal(4, opposite.cardData.attack);
            Assert.False(opposite.HasSpecial("Intimidated"));
            // Intimidated on a card of 1 attack takes 1 and gives back 1
            opposite.cardData.attack = 1;
            Copy(intimidated, opposite);
            Assert.Equal(0, opposite.cardData.attack);
            opposite.RemoveSpecial("Intimidated");
            Assert.Equal(1, opposite.cardData.attack);
            // Attack is put back to 4 so the Wolfpack count below starts from it.
            opposite.cardData.attack = 4;

            // Wolfpack counts the wolves beside it; Guard buffs its neighbours while it is in play
            Card wolf = Battle.Place(1, CardSpot.types.PLAY, "Web Skitter");
            Card wolf2 = Battle.Place(1, CardSpot.types.PLAY, "Web Skitter");
            wolf.cardData.tags = wolf2.cardData.tags = new[] { "wolf" };
            Add<Special_Wolfpack>(opposite, "Pack", x => { x.attackBonus = 1; x.targetTag = "wolf"; });
            // Two tagged wolves at a bonus of 1 each: 4 + 2.
            Assert.Equal(4 + 2, opposite.cardData.attack);
            Special guarded = Prefab<Special_StaticField>("Guarded", false);
            // The wolf sits between the chieftain and the second wolf, and those are the two cards
            // Guard covers.
            Add<Special_Guard>(wolf, "Guard", x => x.buffSpecialPrefab = guarded);
            wolf.NotifySpecials("OnCardEnteredPlay");
            Assert.True(opposite.HasSpecial("Guarded") && wolf2.HasSpecial("Guarded"));
            wolf.NotifySpecials("OnCardLeftPlay");
            Assert.False(opposite.HasSpecial("Guarded") || wolf2.HasSpecial("Guarded"));

            // Spellweaver on a spell cast, BattleDrums and StaticField counting while in play, Overdrive for one step
            Add<Special_Spellweaver>(wolf2, "Spellweaver", x => Of(x).targetGroup = Special.targetGroups.FRIENDLY);
            // Summing the attack of every card on side 1 shows the +1 Spellweaver gives on a spell
            // cast, whichever card gets it.
            int attacks = PlaySpots(1).Where(x => x.isFull()).Sum(x => x.cards[0].cardData.attack);
            game.NotifyAllSpecials(1, "OnSpellCast");
            Assert.Equal(attacks + 1, PlaySpots(1).Where(x => x.isFull()).Sum(x => x.cards[0].cardData.attack));
            Add<Special_BattleDrums>(wolf2, "Drums", passive: true);
            Add<Special_StaticField>(wolf2, "Static Field", passive: true);
            // zapBonusDamage is static, so it is read first and the checks are made relative to
            // it; leaving play brings it back to that value.
            int zap = Special_StaticField.zapBonusDamage;
            wolf2.NotifySpecials("OnCardEnteredPlay");
            Assert.Equal(1, game.battleDrums[1]);
            Assert.Equal(zap + 1, Special_StaticField.zapBonusDamage);
            wolf2.NotifySpecials("OnCardLeftPlay");
            Assert.Equal(0, game.battleDrums[1]);
            Assert.Equal(zap, Special_StaticField.zapBonusDamage);
            Battle.Process(Of(Add<Special_Overdrive>(wolf2, "Overdrive")));
            // Overdrive removes itself after its one step.
            Assert.False(wolf2.HasSpecial("Overdrive"));

            // BuffDebuffAll on ALL: every card on both sides +1 attack and 1 damage; the board keeps its spots
            Card[] all = PlaySpots(0).Concat(PlaySpots(1)).Where(x => x.isFull()).Select(x => x.cards[0]).ToArray();
            int[] before = Defenses(all), attack = all.Select(x => x.cardData.attack).ToArray();
            Battle.Process(Of(Add<Special_BuffDebuffAll>(intimidator, "Frenzied Howl", x => { x.targetType = Special_BuffDebuffAll.targetTypes.ALL; x.attackMod = 1; x.healthMod = -1; x.negatePrefabs = new List<Special>(); })));
            Assert.All(Lost(before, all), x => Assert.Equal(1, x));
            Assert.Equal(attack.Select(x => x + 1), all.Select(x => x.cardData.attack));
            // BuffDebuffAll must not move or remove cards: the opponent still has four play spots
            // and the intimidator still faces the chieftain.
            Assert.Equal(4, PlaySpots(0).Count);
            Assert.Same(opposite, CardSpots.instance.GetOpposingCard(intimidator));

            // Champion leaving play and then losing its special takes its bonus back once
            CardSpots.instance.ClearCards();
            Card champion = Battle.Place(1, CardSpot.types.PLAY, "Grove Warden");
            Card follower = Battle.Place(1, CardSpot.types.PLAY, "Reef Spearman");
            Add<Special_Champion>(champion, "Champion", x => x.attackBonus = 1);
            Assert.Equal(2 + 1, follower.cardData.attack);
            // The champion first leaves play and then loses Champion; the follower drops from 3 to
            // 2 once, not to 1.
            champion.NotifySpecials("OnCardLeftPlay");
            champion.RemoveSpecial("Champion");
            Assert.Equal(2, follower.cardData.attack);
        }
    }

    // Answers to an attack: on the attacker's OnAttack Bane, Drain, Igniter, Wound, Paralyze, DebuffOnAttack and
    // AbsorbMagic; on the defender's OnDamaged the auras (FireAura, PoisonAura, Corrosive_Aura, DebuffWhenAttacked)
    // and the protections (Aegis, Stealth, Flying, WindShield, FireImmunity).
    [Fact]
    public void SpecialsAnswerAnAttackInABattleStep()
    {
        using (var files = new Files())
        using (new Session(prefsFile: files.Prefs, dataFile: files.Data))
        {
            Battle.Held();
            UnityEngine.Random.seed = 9;
            Card rider = Battle.Place(1, CardSpot.types.PLAY, "Night Rider");
            Card tyrant = Battle.Place(0, CardSpot.types.PLAY, "Sky Tyrant");
            // Thirty defense lets the tyrant take every hit in the sequence.
            tyrant.cardData.defense = tyrant.cardData.maxDefense = 30;
            Special burning = Prefab<Special_Burning>("Burning"), poisoned = Prefab<Special_Poisoned>("Poisoned");
            Special wounded = Prefab<Special_Wounded>("Wounded"), paralyzed = Prefab<Special_Paralyzed>("Paralyzed");
            Special corroded = Prefab<Special_Corroded>("Corroded");
            Copy(poisoned, tyrant);
            // The tyrant carries Poisoned and a magic Ward for the rider's specials to act on.
            Of(Add<Special_StaticField>(tyrant, "Ward", passive: true)).magic = true;
            Add<Special_Bane>(rider, "Bane", passive: true);
            Add<Special_Drain>(rider, "Drain", passive: true);
            Add<Special_Igniter>(rider, "Igniter", x => x.targetDebuffPrefab = burning, true);
            Add<Special_Wound>(rider, "Wound", x => x.targetDebuffPrefab = wounded, true);
            Add<Special_Paralyze>(rider, "Paralyze", x => x.targetDebuffPrefab = paralyzed, true);
            Add<Special_DebuffOnAttack>(rider, "Corrode", x => { x.targetDebuffPrefab = corroded; x.protectionSpecials = new List<Special>(); }, true);
            Add<Special_AbsorbMagic>(rider, "Absorb", passive: true);
            // The rider starts at 1 defense so that any gain from the attack is clear.
            rider.cardData.defense = 1;
            Attack(rider);
            // The tyrant loses 4 twice, 4 being the rider's attack before the attack raises it to
            // 5.
            Assert.Equal(30 - 4 - 4, tyrant.cardData.defense);
            Assert.True(new[] { "Burning", "Wounded", "Paralyzed", "Corroded" }.All(tyrant.HasSpecial));
            Assert.True(tyrant.paralyzed);
            Assert.Single(tyrant.cardData.specials, x => x.magic);
            Assert.Equal(4 + 1, rider.cardData.attack);
            // The rider ends one above its usual attack of 4 and defense of 5.
            Assert.Equal(5 + 1, rider.cardData.defense);

            // the defender's auras answer the hit on the attacker
            CardSpots.instance.ClearCards();
            Card brawler = Battle.Place(1, CardSpot.types.PLAY, "Tusk Brawler");
            Card warden = Battle.Place(0, CardSpot.types.PLAY, "Grove Warden");
            Add<Special_FireAura>(warden, "Fire Aura", x => x.targetDebuffPrefab = burning, true);
            Add<Special_PoisonAura>(warden, "Poison Aura", x => x.targetDebuffPrefab = poisoned, true);
            Add<Special_Corrosive_Aura>(warden, "Acid Aura", x => { x.targetDebuffPrefab = corroded; x.protectionSpecials = new Special[0]; }, true);
            Add<Special_DebuffWhenAttacked>(warden, "Thorns", x => { x.targetDebuffPrefab = wounded; x.protectionSpecials = new List<Special>(); }, true);
            Attack(brawler);
            // The warden loses the brawler's 3, and each of its four auras leaves its debuff on
            // the attacker.
            Assert.Equal(4 - 3, warden.cardData.defense);
            Assert.True(new[] { "Burning", "Poisoned", "Corroded", "Wounded" }.All(brawler.HasSpecial));

            // Aegis takes the hits for two steps, Stealth evades one hit and is gone, Flying evades a basic attack
            warden.cardData.defense = 4;
            Special aegis = Of(Add<Special_Aegis>(warden, "Aegis"));
            // With Aegis, the brawler's hit leaves the warden at 4; two of Aegis's own steps then
            // use it up.
            Attack(brawler);
            Assert.Equal(4, warden.cardData.defense);
            Instant(aegis);
            Instant(aegis);
            Assert.False(warden.HasSpecial("Aegis"));
            Add<Special_Stealth>(warden, "Stealth", passive: true);
            // Stealth cancels this one hit and is removed by it.
            Attack(brawler);
            Assert.Equal(4, warden.cardData.defense);
            Assert.False(warden.HasSpecial("Stealth"));
            // An evade chance of 1 makes Flying always dodge the basic attack; it is removed so
            // the archer's hit below lands.
            Add<Special_Flying>(warden, "Flying", x => x.evadeChance = 1f, true);
            Attack(brawler);
            Assert.Equal(4, warden.cardData.defense);
            warden.RemoveSpecial("Flying");

            // WindShield takes 1 off a ranged hit; FireImmunity clears Burning and ignores the damage it names
            Card archer = Battle.Place(1, CardSpot.types.PLAY, "Dusk Archer");
            Add<Special_WindShield>(warden, "Wind Shield", x => x.maxDamageReduction = 1, true);
            Battle.Process(archer.cardData.specials[0]);
            // The archer's ranged hit of 2 is cut by 1, leaving 3.
            Assert.Equal(4 - (2 - 1), warden.cardData.defense);
            Copy(burning, warden);
            // FireImmunity clears the Burning already on the warden as soon as it is added.
            Add<Special_FireImmunity>(warden, "Fireproof", x => { x.ignoreDamageSpecials = new List<Special> { burning }; x.removeSpecials = new List<Special> { burning }; }, true);
            Assert.False(warden.HasSpecial("Burning"));
            Instant(Copy(burning, warden));
            // A fresh Burning run on the warden does nothing, so defense stays at 3.
            Assert.Equal(3, warden.cardData.defense);
        }
    }

    // Debuffs and what clears them: PoisonAll, Paralyzed (no attack until a hit breaks it), Stunned for two steps,
    // Corroded eating a special, Restoration, Dissipate, MagicVortex on every card, RemoveSpecial, Disarm on entry.
    [Fact]
    public void DebuffsAndTheirCuresActInABattleStep()
    {
        using (var files = new Files())
        using (new Session(prefsFile: files.Prefs, dataFile: files.Data))
        {
            GamePlayer game = Battle.Held();
            UnityEngine.Random.seed = 9;
            Card warden = Battle.Place(1, CardSpot.types.PLAY, "Grove Warden");
            Card spearman = Battle.Place(1, CardSpot.types.PLAY, "Reef Spearman");
            Card brawler = Battle.Place(0, CardSpot.types.PLAY, "Tusk Brawler");
            Special poisoned = Prefab<Special_Poisoned>("Poisoned"), paralyzed = Prefab<Special_Paralyzed>("Paralyzed");
            // PoisonAll reaches every enemy in play: the warden and the spearman.
            Battle.Process(Of(Add<Special_PoisonAll>(brawler, "Noxious", x => x.targetDebuffPrefab = poisoned)));
            Assert.True(warden.HasSpecial("Poisoned") && spearman.HasSpecial("Poisoned"));

            Copy(paralyzed, warden);
            Assert.True(warden.paralyzed);
            int defense = brawler.cardData.defense;
            // The warden's first special, run while it is paralyzed, leaves the brawler's defense
            // unchanged.
            Battle.Process(warden.cardData.specials[0]);
            Assert.Equal(defense, brawler.cardData.defense);
            // A hit from the brawler breaks the paralysis and removes the debuff along with the
            // flag.
            Battle.Process(brawler.cardData.specials[0]);
            Assert.False(warden.paralyzed || warden.HasSpecial("Paralyzed"));

            // activeWhenParalyzed lets Stunned still run its steps while its card is stunned; it
            // lasts two of them.
            Special stunned = Of(Add<Special_Stunned>(spearman, "Stunned", x => { Of(x).debuff = true; Of(x).activeWhenParalyzed = true; }));
            Assert.True(spearman.stunned);
            Instant(stunned);
            Assert.True(spearman.stunned);
            Instant(stunned);
            Assert.False(spearman.stunned || spearman.HasSpecial("Stunned"));

            Special corroded = Of(Add<Special_Corroded>(spearman, "Corroded", x => Of(x).debuff = true));
            Instant(corroded);
            // One step of Corroded takes the spearman's Attack special.
            Assert.False(spearman.HasSpecial("Attack"));
            Battle.Process(Of(Add<Special_Restoration>(warden, "Restoration")));
            // Restoration clears the debuffs of both cards on its side, the spearman's included.
            Assert.False(warden.HasDebuff() || spearman.HasDebuff());

            // Dissipate takes buffs and debuffs off the enemy, 1 damage each; RemoveSpecial takes one named special
            Special inspired = Prefab<Special_StaticField>("Inspired", false);
            Copy(inspired, warden);
            Copy(poisoned, warden);
            defense = warden.cardData.defense;
            Battle.Process(Of(Add<Special_Dissipate>(brawler, "Dissipate", x => { x.damage = 1; x.enemySpecialsToRemove = new List<Special>(); })));
            Assert.False(warden.HasSpecial("Inspired") || warden.HasSpecial("Poisoned"));
            // The warden carries one buff and one debuff, so Dissipate removes two and deals 2 ×
            // 1.
            Assert.Equal(defense - 2, warden.cardData.defense);
            Special ward = Prefab<Special_StaticField>("Ward", false);
            Copy(ward, spearman);
            defense = spearman.cardData.defense;
            // Purge names Ward both as what it removes and as the special its target must have,
            // and it adds 1 damage.
            Battle.Process(Of(Add<Special_RemoveSpecial>(brawler, "Purge", x => { x.toRemove = ward; x.bonusDamage = 1; Of(x).hasTargetSpecial = ward; })));
            Assert.False(spearman.HasSpecial("Ward"));
            Assert.Equal(defense - 1, spearman.cardData.defense);

            // MagicVortex on ALL clears the magic specials on both sides; the board keeps its spots
            Copy(ward, warden).magic = true;
            Copy(ward, brawler).magic = true;
            Battle.Process(Of(Add<Special_MagicVortex>(brawler, "Vortex", x => x.targetType = Special_MagicVortex.targetTypes.ALL)));
            Assert.False(warden.HasSpecial("Ward") || brawler.HasSpecial("Ward"));
            Assert.Equal(4, PlaySpots(0).Count);

            // Disarm: an enemy archer entering play loses Ranged for a plain attack and takes 2
            Special attack = Battle.Make<Special_Attack>("Attack").GetComponent<Special>();
            attack.basicAttack = true;
            Special rangedPrefab = Prefab<Special_StaticField>("Ranged", false);
            Add<Special_Disarm>(brawler, "Disarm", x => { x.specialsToRemove = new[] { rangedPrefab }; x.replaceSpecial = attack; x.disarmDamageMax = 2; }, true);
            // The archer enters side 1, the brawler's enemy; Disarm swaps its Ranged for the
            // Attack, and 2 damage takes its defense of 2 to 0.
            game.playerTurn = 1;
            Card archer = game.SummonCard(Factory.GetCardData("Dusk Archer"), false);
            Engine.Run(1f);
            Assert.False(archer.HasSpecial("Ranged"));
            Assert.True(archer.HasSpecial("Attack"));
            Assert.Equal(2 - 2, archer.cardData.defense);
        }
    }

    // Cards moved: Twin's copy, Trigger putting an enemy on the attack list, Unsummon back to staging, Reclaim from
    // the graveyard to the deck, Hatch turning into one of its cards.
    [Fact]
    public void SpecialsMoveCardsInABattleStep()
    {
        using (var files = new Files())
        using (new Session(prefsFile: files.Prefs, dataFile: files.Data))
        {
            GamePlayer game = Battle.Held();
            UnityEngine.Random.seed = 9;
            Card warden = Battle.Place(1, CardSpot.types.PLAY, "Grove Warden");
            Add<Special_Twin>(warden, "Twin", passive: true);
            game.playerTurn = 1;
            warden.NotifySpecials("OnCardEnteredPlay");
            // The second notice copies nothing more: side 1 ends with the warden and one copy.
            warden.NotifySpecials("OnCardEnteredPlay");
            Assert.Equal(new[] { "Grove Warden", "Grove Warden" }, PlaySpots(1).Where(x => x.isFull()).Select(x => x.cards[0].cardData.cardName));

            Card shade = Battle.Place(0, CardSpot.types.PLAY, "Hollow Shade");
            game.BuildAttackList();
            // attackSteps is private, so it is read by reflection after BuildAttackList; the same
            // list object then shows Trigger's change.
            var steps = (List<Special>)typeof(GamePlayer).GetField("attackSteps", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(game);
            int count = steps.Count;
            Battle.Process(Of(Add<Special_Trigger>(shade, "Trigger")));
            Assert.Equal(count + 1, steps.Count);
            // Trigger appends the enemy warden as the last step.
            Assert.Equal("Grove Warden", steps.Last().myCard.cardData.cardName);

            // playTime is set to 0 so that its reset on the way back to staging can be seen.
            warden.cardData.playTime = 0;
            Battle.Process(Of(Add<Special_Unsummon>(shade, "Unsummon")));
            Engine.Run(1f);
            Card bounced = Assert.Single(CardSpots.instance.GetSpots(1, CardSpot.types.STAGING).Where(x => x.isFull())).cards[0];
            Assert.Equal("Grove Warden", bounced.cardData.cardName);
            Assert.Equal(bounced.cardData.startingPlayTime, bounced.cardData.playTime);
            Assert.Equal(1, CardSpots.GetFullCount(PlaySpots(1)));

            bounced.MoveToGraveyard(true);
            // The move to the graveyard takes a second before the counts are read.
            Engine.Run(1f);
            CardSpot graveyard = CardSpots.instance.Get(1, CardSpot.types.GRAVEYARD, false);
            int buried = graveyard.cards.Count, inDeck = Player.instance.deck.playCards.Count;
            Card reclaimer = PlaySpots(1).First(x => x.isFull()).cards[0];
            // Reclaim moves one card from side 1's graveyard into Player.instance's deck.
            Battle.Process(Of(Add<Special_Reclaim>(reclaimer, "Reclaim")));
            Assert.Equal(buried - 1, graveyard.cards.Count);
            Assert.Equal(inDeck + 1, Player.instance.deck.playCards.Count);

            var hatchEffect = new GameObject("Hatch");
            hatchEffect.AddComponent<TMPro.TextMeshProUGUI>();
            Special hatch = Of(Add<Special_Hatch>(reclaimer, "Egg", x => { x.hatchTurns = 2; x.hatchCards = new[] { Factory.GetCardData("Night Rider") }; x.hatchEffectPrefab = hatchEffect; x.shakeEffectPrefab = x.endHatchEffectPrefab = new GameObject("Shake"); }));
            Battle.Process(hatch);
            Assert.Equal("Grove Warden", reclaimer.cardData.cardName);
            // With hatchTurns 2, the first step leaves the warden as it is and the second turns it
            // into the Night Rider.
            Battle.Process(hatch);
            Assert.Equal("Night Rider", reclaimer.cardData.cardName);
        }
    }
}
