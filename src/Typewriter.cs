/*
 * Reveals a TextMeshPro label's text one character at a time. Reset captures the label's text,
 * builds a copy with rich-text tags removed and clears the label. Update works out from elapsed
 * time how many visible characters are due and calls AddCharacter for each missing one.
 * AddCharacter renders the revealed prefix plus the unrevealed rest in a fully transparent colour,
 * so the final layout is held from the start.
 */
using UnityEngine;
using TMPro;

public class Typewriter : MonoBehaviour
{
		public float initialDelay;
		/// <summary>
		/// One character every 0.01 s, about 100 per second.
		/// </summary>
		private static float typeDelay = 0.01f;
		
		private TextMeshProUGUI m_textMeshPro;
		private int maxChars;
		/// <summary>
		/// curChars indexes the raw string, tags included; actualChars counts the visible
		/// characters revealed so far.
		/// </summary>
		private int curChars;
		private int actualChars;
		private string typeString;
		private string strippedString;
		private bool inProgress;
		
		private float startTime;

		void OnEnable ()
		{
			Reset ();
		}

		/// <summary>
		/// Puts back the full text if typing is unfinished, so the next enable starts from it.
		/// </summary>
		void OnDisable ()
		{
			if (inProgress)
			{
				ShowAll ();
			}
		}
		

		void Update ()
		{
			if (inProgress)
			{
				float timeDelta = Time.time - startTime;
				float numChars = timeDelta / typeDelay;
	
				// During initialDelay startTime is still ahead, so the gap is negative and nothing
				// is added; 0.05 s after the start with 2 shown, 3 are added.
				int gap = (int)(numChars - actualChars);
	
				for (int i = 0; i < gap; i++)
				{
					if (inProgress) 
					{
						AddCharacter ();
					}
				}
			}
		}


		private void AddCharacter ()
		{
			curChars ++;
			actualChars ++;
		
			maxChars = typeString.Length;
			
			if (curChars >= maxChars)
			{
				curChars = maxChars;
				
				m_textMeshPro.text = typeString;
				
				inProgress = false;
			}
			else
			{
				
				// A tag is jumped over whole, so the visible substring never ends inside one.
				if (typeString[curChars] == '<')
				{
					do
					{
						curChars ++;
						
						if (curChars >= maxChars)
						{
							break;
						}
						
						if (typeString[curChars] == '>')
						{
							curChars ++;
							
							if (curChars > maxChars-1)
							{
								curChars = maxChars-1;	
							}
							
							break;	
						}
					}
					
					while (typeString[curChars] != '>');
				}
				
				string visText = typeString.Substring (0, curChars);
				
				string invisText = string.Empty;
				
				if (strippedString.Length > actualChars)
				{
					invisText = strippedString.Substring (actualChars);
					
				}

				m_textMeshPro.text = visText + "<#00000000>" + invisText + "</color>";
				
			}
			
		}

		public void Reset ()
		{
			m_textMeshPro = GetComponent <TextMeshProUGUI>();

			if(m_textMeshPro.text != string.Empty)
				typeString = m_textMeshPro.text;

			strippedString = string.Empty;
			
			inProgress = true;
			startTime = Time.time+initialDelay;

			// Quality levels 0 and 1, or an empty or missing string, skip the animation and show
			// the text at once.
			if (QualitySettings.GetQualityLevel() > 1 && typeString != null && typeString != string.Empty)
			{
				// first pass - strip out tags
				
				bool allplay = true;
				
				for (int i = 0; i < typeString.Length; i ++)
				{
					if (allplay)
					{
						if (typeString[i] == '<')
						{
							allplay = false;
						}
						else
						{
							strippedString += typeString[i];
						}
					}
					else
					{
						if (typeString[i] == '>')
						{
							allplay = true;
						}
					}
				}
			
				
				maxChars = typeString.Length;
				
				curChars = 0;
				actualChars = 0;
				
				m_textMeshPro.text = string.Empty;
			}
			else
			{
				inProgress = false;
				
				m_textMeshPro.text = typeString;
			}
		}

		public void ShowAll ()
		{
			if(m_textMeshPro)
			{
				m_textMeshPro.text = typeString;		
				inProgress = false;
			}
		}
}
