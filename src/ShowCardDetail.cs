/*
 * Opens the card detail dialog on a right click or a long press. Pointer down starts a timer
 * coroutine and pointer up cancels it. If the pointer is still down after the wait, the dialog
 * opens and dialogShown stays set until the next press. Card data comes from a Card on this
 * object; for right clicks only, a parent DeckItem is also checked if the data is still missing.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public class ShowCardDetail : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
{
	bool pointerDown;
	public bool dialogShown;
	public CardData cardData;
	public float longpressTime = 1.0f;

	private void Awake ()
	{
		Card card = GetComponent<Card>();
		if(card)
		{
			cardData = card.cardData;
		}
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		pointerDown = true;
		StartCoroutine( CheckPointer() );
		dialogShown = false;
	}

	public void OnPointerUp(PointerEventData eventHandler)
	{
		pointerDown = false;
		StopAllCoroutines();
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if(eventData.button == PointerEventData.InputButton.Right)
		{
			if(cardData == null)
			{
				Card myCard = GetComponent<Card>();
				if(myCard)
				{
					cardData = myCard.cardData;
				}
				if(cardData == null)
				{
					DeckItem myDeckItem = GetComponentInParent<DeckItem>();
					if(myDeckItem)
					{
						cardData = myDeckItem.cardData;
					}
				}
			}
			GameCanvas.instance.ShowCardDetailDialog(cardData);
		}
	}

	private IEnumerator CheckPointer ()
	{
		// WaitForSeconds counts scaled time, so multiplying by timeScale keeps the press at
		// longpressTime real seconds; at timeScale 0.5 the default waits 0.5 scaled seconds, which
		// is 1 real second.
		yield return new WaitForSeconds(longpressTime * Time.timeScale);
		if(pointerDown)
		{
			if(cardData == null)
			{
				Card myCard = GetComponent<Card>();
				if(myCard)
				{
					cardData = myCard.cardData;
				}
			}
			GameCanvas.instance.ShowCardDetailDialog(cardData);
			dialogShown = true;
		}
	}
}
