/*
 * Plays a coin-flip animation that decides who goes first. The result is fixed in advance by
 * playerWins, which picks how many flips the CoinFlipper performs. Show spawns the coin and fills
 * both heroes' images and names. Update polls the flipper and reveals the result once less than
 * 0.4 s remain. A coroutine then closes the dialog 2.5 s later and removes the coin.
 */
using System.Collections.Generic;
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using MyBox;
using UnityEngine.UI;

public class CoinFlipDialog : MonoBehaviour {

	public Transform coinPrefab;
	Transform coin;
	public bool playerWins = true;

	public TextMeshProUGUI resultText;
	public Light areaLight;
	CoinFlipper flipper;

	/// <summary>
	/// The two counts differ by one; playerWins picks which count the flipper receives.
	/// </summary>
	public int flipsForPlayerWins = 18;
	public int flipsForPlayerLoses = 17;

	bool finishing;
    public Image hero1FG;
    public Image hero1BG;
    public Image hero2FG;
    public Image hero2BG;

    public TextMeshProUGUI p1Name;
    public TextMeshProUGUI p2Name;

	public GameObject greenWordFlames;
	public GameObject redWordFlames;

	public GameObject goesFirstBox;
	public float postDialogLightIntensity = 1.5f;

	public void Show () {
		GetComponent<PanelHideShow>().Show ();
        GameCanvas.instance.ShowModalBlock ();
        ModalBlock.instance.transform.SetAsLastSibling ();
        transform.SetAsLastSibling ();


		coin = Instantiate (coinPrefab);
		// The coin starts at zero scale and grows to full size over 0.5 s.
		coin.localScale = Vector3.zero;
		coin.DOScale (1f, 0.5f);
		flipper = coin.GetComponent<CoinFlipper>();

		if (playerWins) {
			flipper.numFlips = flipsForPlayerWins;
		} else {
			flipper.numFlips = flipsForPlayerLoses;
		}


		// Reset runs after numFlips is set, so the new count takes effect.
		flipper.Reset ();
		goesFirstBox.gameObject.SetActive(false);

        hero1FG.sprite = Player.instance.selectedHero.heroFG;
        hero1BG.sprite = Player.instance.selectedHero.heroBG;
        hero2FG.sprite = Player.opponentInstance.selectedHero.heroFG;
        hero2BG.sprite = Player.opponentInstance.selectedHero.heroBG;

        // A hero with no background sprite has its background image hidden instead of showing it
        // empty.
        if (hero1BG.sprite == null) hero1BG.gameObject.SetActive(false);
        if (hero2BG.sprite == null) hero2BG.gameObject.SetActive(false);

        p1Name.text = Player.instance.displayName;
        p2Name.text = Player.opponentInstance.displayName;

        // Clearing the flag lets Update reveal a result again after each Show.
        finishing = false;
	}

	void Update () {
		// The finishing flag makes the reveal run only once per Show, even though Update keeps
		// polling every frame.
		if (!finishing && flipper.TimeLeft() < 0.4f) {
			finishing = true;

			goesFirstBox.SetActive(true);
			goesFirstBox.transform.localScale = Vector3.one * 0.5f;
			(goesFirstBox.transform.DOScale (1f, 0.5f)).SetEase (Ease.InExpo);

			p1Name.DOFade (0f, 0.3f);
			p2Name.DOFade (0f, 0.3f);

			if (playerWins) {
				resultText.text =  Player.instance.displayName + " goes first!";
				greenWordFlames.SetActive(true);
				resultText.color = Color.green;
			} else {
				resultText.text =  Player.opponentInstance.displayName + " goes first!";
				redWordFlames.SetActive(true);
				resultText.color = Color.red;
			}
			flipper.flipFinished = false;
			StartCoroutine (CloseDialog ( 2.5f));
		}
	}

	IEnumerator CloseDialog (float delay) {
		yield return new WaitForSeconds (delay);
		GetComponent<PanelHideShow>().Hide ();
		coin.DOScale (0f, 0.3f);
		// The area light is set to postDialogLightIntensity once the dialog closes.
		areaLight.intensity = postDialogLightIntensity;
		// Destruction waits 1 s, so the 0.3 s shrink tween can finish first.
		Destroy (coin.gameObject, 1f);
		ModalBlock.instance.Hide();
	}

}
