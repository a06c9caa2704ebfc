/*
 * In Awake, puts a random entry from quotes into quoteText and, if a Typewriter is on the same
 * object, calls its Reset.
 */
using UnityEngine;
using TMPro;

public class RandomQuote : MonoBehaviour 
{
    public string[] quotes;
    public TextMeshProUGUI quoteText;


	// Use this for initialization
	void Awake () 
    {
        int index = Random.Range(0, quotes.Length);

        quoteText.text = quotes[index];

        Typewriter tw = GetComponent<Typewriter>();
        if(tw)
        {
            tw.Reset();
        }
	}	

}
