/*
 * Bottom bar buttons for options, store, army and scene navigation, plus the hero button images.
 */
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BottomMenu : MonoBehaviour 
{
	public static BottomMenu instance;
	public TextMeshProUGUI goldText;
	public TextMeshProUGUI energyText;
	public TextMeshProUGUI gemsText;
	public ShopGuider shopGuiderPrefab;
	public GameObject heroButton;
	public Image heroFG;
	public Image heroBG;

	/// <summary>
	/// Start picks the hero images by scene. The splash scene hides the button, the deck scene uses
	/// the selected hero if one is set, and other scenes use the hero slot of the selected deck
	/// only when that index is in range and not null.
	/// </summary>
	void Start()
	{
		instance = this;
		string sceneName = MyUtils.GetCurrentSceneName();
		if (sceneName == "splash") 
		{
			heroButton.SetActive(false);
		}
		else if (sceneName == "deck") 
		{
			if (Player.instance.selectedHero)
			{
				heroFG.sprite = Player.instance.selectedHero.heroFG;
				heroBG.sprite = Player.instance.selectedHero.heroBG;
			}
		}
		else
		{
			if (Player.instance.heroSlots.Count > Player.instance.selectedDeck && Player.instance.heroSlots[Player.instance.selectedDeck] != null)
			{
				heroFG.sprite = Player.instance.heroSlots[Player.instance.selectedDeck].heroFG;
				heroBG.sprite = Player.instance.heroSlots[Player.instance.selectedDeck].heroBG;
			}
		}
	}

	public void UpdateHeroButtonImages()
	{
		// Unlike Start, this indexes heroSlots without a range or null check.
		heroFG.sprite = Player.instance.heroSlots[Player.instance.selectedDeck].heroFG;
		heroBG.sprite = Player.instance.heroSlots[Player.instance.selectedDeck].heroBG;
	}

	public void ShowOptions()
	{
		NotifyPopup.instance.ShowOptionsMenu();
	}

	public void ShowStore()
	{
		// Outside the shop, a ShopGuider in GEMS mode is created before the fade so the shop can
		// open on gems. Inside the shop, the gems tab is selected directly.
		if (SceneManager.GetActiveScene().name != "shop") 
		{
			ShopGuider sg = Instantiate(shopGuiderPrefab);
			sg.shopMode = ShopGuider.shopModes.GEMS;
			LevelManager.instance.LoadLevelFade("shop");
		}
		else StoreSceneManager.instance.SelectGems();
	}

	public void ShowArmy()
	{
		NotifyPopup.instance.ShowSelectArmy();
	}

	public void HomeButton()
	{
		// The treasure panel, if present, is cleaned up before leaving the scene.
		if (TreasurePanel.instance) TreasurePanel.instance.CleanUp();
		LevelManager.instance.LoadLastLevelFade();
	}

	public void LoadLastMainLevel()
	{
		LevelManager.instance.LoadLastMainLevelFade();
	}

	public void LoadLevel(string levelName)
	{
		LevelManager.instance.LoadLevelFade(levelName);
	}
}
