/*
 * A profile popup that writes name, rank, trophy and collection counts and the hero into labels
 * and a portrait, then shows itself over the modal block.
 */
using UnityEngine;
using TMPro;

public class PlayerDetails : MonoBehaviour {
	public string playerName;
	public int battleRank;
	public int trophies;
	public int collection;
	public GameObject modalBlock;
	private HeroData m_hero;
	public HeroData hero {
		get {
			return m_hero;
		}
		// Assigning a hero clones it under this object, destroys any previous clone, and stamps
		// heroLevel onto the copy, so heroLevel must be set before hero.
		set {
			if(m_hero){
				Destroy(m_hero.gameObject);
			}
			m_hero = Instantiate(value);
			m_hero.level = heroLevel;
			m_hero.transform.SetParent(transform);
		}
	}
	public int heroLevel;
	public TextMeshProUGUI playerNameText;
	public TextMeshProUGUI battleRankText;
	public TextMeshProUGUI trophiesText;
	public TextMeshProUGUI collectionText;
	public TextMeshProUGUI heroNameText;
	public HeroPortrait heroPortrait;

	public void Show(){
		playerNameText.text = playerName;
		battleRankText.text = battleRank.ToString();
		trophiesText.text = "<sprite=9>" + trophies.ToString();
		collectionText.text = "<sprite=0>" + collection.ToString();
		heroNameText.text = hero.heroName;
		heroPortrait.heroData = hero;
		heroPortrait.Configure();


		modalBlock.SetActive(true);
		GetComponent<PanelHideShow>().Show();
		transform.SetAsLastSibling();
	}

	public void Hide(){
		ModalBlock.instance.Hide();
		GetComponent<PanelHideShow>().Hide();
	}

}
