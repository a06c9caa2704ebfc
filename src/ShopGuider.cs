/*
 * Keeps a single shop guider across scene loads: a new one destroys the older instance's object
 * and takes its place. Setting shopMode logs the new mode.
 */
using UnityEngine;

public class ShopGuider : MonoBehaviour
{
	public enum shopModes {MAIN, GEMS, HEROES, CARDS, TREASURES, KONGDEAL, NEWTREASURES};
	public static ShopGuider instance;
	public SpecialPurchaseData pd;
	private shopModes m_shopMode;
	public shopModes shopMode
	{
		get
		{
			return m_shopMode;
		}
		set
		{
			MyUtils.Log("setting guider mode to "+value, false);
			m_shopMode = value;
		}
	}

	private void Awake ()
	{
		if(instance)
		{
			Destroy(instance.gameObject);
		}
		instance = this;
		MyUtils.Log("shop guider created", false);
		DontDestroyOnLoad(gameObject);
	}
}
