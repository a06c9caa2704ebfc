/*
 * Holds tip strings, starts on a random one when loaded, and steps through them in order, wrapping
 * back to the first.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GameTips : MonoBehaviour
{
    public static GameTips instance;

	public string[] tips;
	private int whichTip;

	void Awake()
	{
        instance = this;
		whichTip = Random.Range(0, tips.Length);
	}

	public string GetTip()
	{
		return tips [whichTip];
	}

	public void NextTip()
	{
		whichTip++;
		if (whichTip >= tips.Length) {
			whichTip = 0;
		}
	}

}
