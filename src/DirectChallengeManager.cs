/*
 * Sends, receives and answers player-to-player duel challenges sent as comma-separated strings. A
 * received challenge is parsed by BuildChallengeDeck into the opponent's seed, hero, hero XP and
 * card list, then shown in a confirm dialog; playerIsBusy stops a second challenge from opening
 * while one is pending. An "ignore challenges" toggle is kept in PlayerPrefs as 1 or 0 and drops
 * incoming challenges.
 */
using UnityEngine;
using TMPro;

public class DirectChallengeManager : MonoBehaviour {

	public static DirectChallengeManager instance;
	public PanelHideShow challengeDialog;
	public TextMeshProUGUI challengeText;
	public ToggleButton ignoreChallenges;
	public GameObject modalBlock;

	public bool playerIsBusy;
	string opponentName = "";
	void Awake(){
		instance = this;

		if (PlayerPrefs.HasKey("IgnoreChallenges") ){
			int toggle = PlayerPrefs.GetInt("IgnoreChallenges");
			if (toggle == 1){
				ignoreChallenges.startingState = true;
			} else {
				ignoreChallenges.startingState = false;
			}
		}
	}

	public void SendChallenge(string playerName){

		// Ten cards is the minimum army; together with seed, hero and XP fields this gives the 13
		// fields BuildChallengeDeck requires.
		if (Player.instance.deck.cards.Count >= 10){
			int battleSeed = MyUtils.GetSeed();

			string heroData = Player.instance.selectedHero.GetHeroData();
			string deckData = Player.instance.deck.GetDeckData();

			string challengeData = battleSeed + "," + heroData + "," + deckData;
		} else {
			NotifyPopup.instance.ShowNavigate("Need an Army!", "You need an army of at least 10 cards to challenge another player. Build an army now?", "deck");
		}
	}

	public void ChallengeReceived( string playerName, string challengeData){
		if (ignoreChallenges.currentState){
			return;
		}

		// A challenge arriving while another is pending is dropped without reply;
		// ChallengeConfirmed and ChallengeCanceled clear the flag.
		if (!playerIsBusy){
			MyUtils.Log("challenge recieved from player " + playerName + " data = " + challengeData);
			opponentName = playerName;
			if ( BuildChallengeDeck(playerName, challengeData) ){
				MyUtils.Log("Opponent deck built");
				challengeDialog.gameObject.SetActive(true);
				challengeText.text = playerName + " has challenged you to a duel. Do you accept the challenge?";
				challengeDialog.Show();
				modalBlock.SetActive(true);
				challengeDialog.transform.SetAsLastSibling();

				playerIsBusy = true;
			} else {
				MyUtils.LogWarning("Invalid challenge data");
			}
		}
	}

	public void ToggleIgnore(){

		if (ignoreChallenges.currentState){
			PlayerPrefs.SetInt("IgnoreChallenges", 1);
		} else {
			PlayerPrefs.SetInt("IgnoreChallenges", 0);
		}
		PlayerPrefs.Save();
	}

	public void ChallengeConfirmed(){
		string heroData = Player.instance.selectedHero.GetHeroData();
		string deckData = Player.instance.deck.GetDeckData();
		string challengeData = Player.instance.battleSeed + "," + heroData + "," + deckData;
		// The player who confirms a challenge gets shuffleFirst true, while the one whose
		// challenge was answered gets false in ChallengeResponded, so the two sides take opposite
		// values.
		Player.instance.deck.shuffleFirst = true;

		playerIsBusy = false;
		QuickbattleManager.instance.StartDirectChallenge();
	}
	public void ChallengeResponded(string playerName, string challengeData){
		MyUtils.Log("challenge responded from " + playerName);
		if ( BuildChallengeDeck(playerName, challengeData) ){
			MyUtils.Log("Challenge deck built. Starting battle");

			Player.instance.deck.shuffleFirst = false;
			QuickbattleManager.instance.StartDirectChallenge();
		} else {
			MyUtils.LogWarning("Invalid challenge data encountered");
		}
	}

	public void ChallengeCanceled(){
		playerIsBusy = false;
	}

	bool BuildChallengeDeck(string playerName, string challengeData){
		char[] splitter = { ',' };
		string[] dataValues = challengeData.Split(splitter);

		MyUtils.Log("parsed length = " + dataValues.Length);
		// Field layout: 0 seed, 1 hero name, 2 hero XP, 3 onward card names, so 13 fields means at
		// least 10 cards. The method returns false on fewer fields, non-integer seed or XP, or an
		// unknown hero.
		if (dataValues.Length >= 13) {
			int seed;
			int heroxp;
			if (!int.TryParse (dataValues [0], out seed) || !int.TryParse (dataValues [2], out heroxp)) {
				return false;
			}
			Player.instance.battleSeed = seed;

			HeroData hero = HeroManager.instance.GetHero (dataValues [1], false);
			if (hero) {
				// A copy of the hero is made and parented under the opponent, so setting its XP
				// does not change the hero HeroManager returned.
				hero = Instantiate(hero);
				hero.transform.SetParent( Player.opponentInstance.transform );
				Player.opponentInstance.selectedHero = hero;
				hero.xp = heroxp;
				Player.opponentInstance.deck.Clear ();
				for (int i = 3; i < dataValues.Length; i++) {
					Player.opponentInstance.deck.Add (Factory.GetCardData (dataValues [i]));
				}
				Player.opponentInstance.playerName = playerName;
				Player.opponentInstance.deck.shuffle = true;
				return true;
			}
		}
		return false;
	}
}
