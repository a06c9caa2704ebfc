/*
 * Runs the new-player hero selection screen. Start fills two hero cards from the first two
 * starting heroes, disables OK and shows a generated placeholder name. SelectHero records the
 * choice, dims the other card, swaps particles, shows the hero's description and enables OK.
 * OkButton resets the player and gives them the chosen hero. It then shows the alias dialog in
 * Facebook mode, or otherwise schedules a save and starts the game.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class CreateGeneral : MonoBehaviour
{

	public InputField nameInput;
	public AudioClip selectSound;
	public Image hero1FG;
	public Image hero1BG;
	public Image hero2FG;
	public Image hero2BG;
	public TMPro.TextMeshProUGUI hero1Name;
	public TMPro.TextMeshProUGUI hero2Name;
	public TMPro.TextMeshProUGUI hero1Title;
	public TMPro.TextMeshProUGUI hero2Title;
	public TMPro.TextMeshProUGUI heroDescription;
	public GameObject hero1Dimmer;
	public GameObject hero2Dimmer;
	public ParticleSystem hero1Particles;
	public ParticleSystem hero2Particles;
	public SimpleButton okButton;
	public Text placeholderText;
	private string startingName;
	/// <summary>
	/// Index into startingHeroes. It stays 0 until SelectHero sets it.
	/// </summary>
	private int selectedHero;
	[Range(0, 1)]
	public float selectVolume = 0.5f;
	private List<HeroData> startingHeroes;
	public AliasDialog aliasDialog;

	void Start ()
	{
		// Indexes 0 and 1 are read below, so this list must hold at least two heroes.
		startingHeroes = HeroManager.instance.GetStartingHeroes ();
		okButton.Disable ();
		MyUtils.Log ("Starting heroes length = " + startingHeroes.Count);
		hero1FG.sprite = startingHeroes [0].heroFG;
		hero1BG.sprite = startingHeroes [0].heroBG;
		hero2FG.sprite = startingHeroes [1].heroFG;
		hero2BG.sprite = startingHeroes [1].heroBG;
		hero1Name.text = startingHeroes [0].heroName;
		hero2Name.text = startingHeroes [1].heroName;
		hero1Title.text = startingHeroes [0].heroTitle;
		hero2Title.text = startingHeroes [1].heroTitle;
		heroDescription.text = "Click on a hero to select it.";
		hero1Particles.Stop ();
		hero2Particles.Stop ();
		hero1Dimmer.SetActive (false);
		hero2Dimmer.SetActive (false);
		// Kept as the fallback name for OkButton when the input field is left empty.
		startingName = NameMaker.instance.Generate ();
		placeholderText.text = startingName;
	}

	public void SelectHero (int heroID)
	{
		selectedHero = heroID;
		if (SoundPlayer.instance != null)
			SoundPlayer.instance.Play (selectSound, selectVolume, false);
		// Only 0 highlights the first card and any other id highlights the second, while the
		// description lookup below uses the raw id as an index.
		if (heroID == 0) {
			hero2Dimmer.SetActive (true);
			hero1Dimmer.SetActive (false);
			hero1Particles.Play ();
			hero2Particles.Stop ();
		} else {
			hero2Dimmer.SetActive (false);
			hero1Dimmer.SetActive (true);
			hero2Particles.Play ();
			hero1Particles.Stop ();
		}

		heroDescription.text = startingHeroes [selectedHero].heroDescription;
		Typewriter typer = heroDescription.GetComponent<Typewriter> ();
		if (typer != null) {
			typer.Reset ();
		}
		okButton.Enable ();
	}

	public void GenerateName ()
	{
		startingName = NameMaker.instance.Generate ();
		placeholderText.text = startingName;
		// Clearing the input makes the new placeholder both the visible name and the one OkButton
		// falls back to.
		nameInput.text = string.Empty;
	}

	public void OkButton ()
	{
		string displayname = nameInput.text;
		if (displayname == string.Empty) {
			displayname = startingName;
		}
		// The player is reset before the hero is unlocked and the slots are assigned.
		Player.instance.NewPlayer ();
		HeroManager.instance.UnlockHero (startingHeroes [selectedHero]);
		HeroManager.instance.FixStarterHeroLevels ();
		Player.instance.selectedHero = startingHeroes [selectedHero];
		// Every slot gets the same chosen hero, so three slots hold three copies, and SaveDeck
		// then stores them.
		for (int i = 0; i < Player.instance.heroSlots.Count; i++) {
			Player.instance.heroSlots [i] = startingHeroes [selectedHero];
		}
		Player.instance.SaveDeck ();
		Player.instance.playerName = LoginManager.instance.playerName;
		// set their display name only if it's the default
		if (Player.instance.displayName == "Player")
			Player.instance.displayName = Player.instance.playerName;
		// display save name dialog
		MyUtils.Log ("game mode = " + global.gameMode);
		if (global.gameMode == global.gameModes.FACEBOOK) {
			MyUtils.Log ("showing alias dialog");
			// All panels are hidden so only the alias dialog is on screen, and the game is not
			// started here.
			GetComponent<PanelHideShow> ().HideAll ();
			aliasDialog.gameObject.SetActive (true);
			aliasDialog.Show ();
		} else {
			MyUtils.Log ("starting game");
			// A save is requested for the next scene change before the game starts.
			PlayerSaveManager.instance.SaveAtNextSceneChange ();
			LoginManager.instance.StartGame ();
		}
	}
}
