/*
 * Loads a word list from a text asset and uses it to mask or detect those words in player text.
 * Awake stores the component in a static instance. Start fills the list. The static Clean and
 * ContainsBadWord read the list through that instance and rebuild it on demand after a scene load
 * clears it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class BadWords : MonoBehaviour
{
	public static BadWords instance;

	public TextAsset					badWordsText;
	public List<string>					badwords;

	void							Awake ()
	{
		instance = this;
	}

	void							Start ()
	{
		ReadTextFile();
	}

	void							ReadTextFile()
	{
		// An existing list is kept, so a repeated call appends the file's words again rather than
		// replacing them.
		if (badwords == null) { badwords = new List<string>(); }

		string[]					words;
		// Each entry goes through the strip below, which also removes a trailing carriage return
		// left by splitting on '\n' alone.
		words = badWordsText.text.Split('\n');
		for (int i = 0; i < words.Length; ++i)
		{
		    badwords.Add(StripNonAlphanumeric(words[i]));
		}
	}

	public static string StripNonAlphanumeric(string str)
	{
	    // Keeps only letters, digits, spaces and hyphens; for example "ab.c!" becomes "abc".
	    Regex filter = new Regex("[^a-zA-Z0-9 -]");
	    str = filter.Replace(str, string.Empty);
	    return str;
	}

	static bool						CheckBadWord(string word)
	{
		// The match is exact and case-sensitive, which is why Clean lowercases each token before
		// calling this.
		return instance.badwords.Contains(word);
	}

	public static string			Clean(string str)
	{
		if (instance.badwords == null) { instance.ReadTextFile(); }

		string[]					words;
		words = str.Split(' ');
		for (int i = 0; i < words.Length; ++i)
		{
		    words[i] = StripNonAlphanumeric(words[i]);
		    if ( CheckBadWord(words[i].ToLower()) ) {
		        // string.Replace masks every occurrence of the stripped token in the whole
		        // original text, not just this one position.
		        str = str.Replace(words[i], "<color=red>****</color>");
		    }
		}
		return str;
	}

	public static string			ContainsBadWord(string str)
	{
		if (instance.badwords == null) { instance.ReadTextFile(); }
		
		List<string>				badwords;
		badwords = instance.badwords;
		str = str.ToLower();
		for (int i = 0; i < badwords.Count; ++i)
		{
		    // This is a substring test on the lowercased input. The first listed word found, in
		    // list order, is returned, and an empty string means no match.
		    if (str.Contains(badwords[i]) ) {
		        return badwords[i];
		    }
		}
		return string.Empty;
	}

	void OnLevelWasLoaded(int level)
	{
		// Clearing the list makes the next Clean or ContainsBadWord call rebuild it through
		// ReadTextFile.
		badwords = null;
	}
}
