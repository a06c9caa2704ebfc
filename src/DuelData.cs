/*
 * Unity component holding one duel's data: both sides' names, aliases, heroes, decks and Elo
 * ratings, plus a seed, a result and an ID, with no logic of its own.
 */
using UnityEngine;

public class DuelData : MonoBehaviour
{	
	public string attackerName;
	public string defenderName;
	public string attackerNameAlias;
	public string defenderNameAlias;
	public HeroData attackerHero;
	public HeroData defenderHero;
	public Deck attackerDeck;
	public Deck defenderDeck;
	public int attackerElo;
	public int defenderElo;
	public int battleSeed;
	public bool winResult;
	public int duelID;
}
