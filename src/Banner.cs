/*
 * Shows one special-purchase offer as a swipeable card. Configure copies the offer's text, images,
 * price and countdown into the UI and caches the rect, its rest position and the parent
 * BannerGroup, so it must run before any drag or slide. The drag handlers add up horizontal
 * pointer movement. EndDrag either tweens the card back to rest or slides it a full parent width
 * off one side, and the end of that tween tells the group to bring in the neighbouring card. The
 * group calls Configure again every second, which keeps the countdown current.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public class Banner : MonoBehaviour 
{
	RectTransform myRect;
	Vector2 centerPoint;
	public EventTrigger myTriggers;
	public float dragTriggerDistance = 50.0f;
	public float slideTime = 0.4f;
	public bool draggable = true;

	/// <summary>
	/// Sum of pointer x deltas since DragStart; its sign picks the slide direction in EndDrag.
	/// </summary>
	float dragDist = 0.0f;

	public SpecialPurchaseData purchaseData;
	BannerGroup myGroup;

	public Image background;
	public TextMeshProUGUI titleText;
	public TextMeshProUGUI descriptionText;
	public TextMeshProUGUI priceText;
	public TextMeshProUGUI timeText;
	public Image itemImageLeft;
	public Image itemImageRight;
	public GameObject expiredBlock;
	public GameObject disabledBlock;
	public GameObject fiftyOffMarker;
	public GameObject newMarker;


	public void Configure() 
	{
		myRect = (RectTransform)transform;
		// Rest position for every tween: the rect's local centre, used as an anchored position.
		centerPoint = myRect.rect.center;
		myGroup = GetComponentInParent<BannerGroup>();
		
		titleText.text = purchaseData.title;
		descriptionText.text = purchaseData.description;
	
		background.sprite = purchaseData.backgroundImage;
		// Item images left unset in the offer are hidden rather than drawn with an empty sprite.
		if (purchaseData.itemImageLeft) itemImageLeft.sprite = purchaseData.itemImageLeft;
		else itemImageLeft.gameObject.SetActive(false);
		if (purchaseData.itemImageRight) itemImageRight.sprite = purchaseData.itemImageRight;
		else itemImageRight.gameObject.SetActive(false);
		expiredBlock.SetActive(false);

		switch(purchaseData.costType) 
		{
			case SpecialPurchaseData.costTypes.CASH:
				// When the connection flag is set, the price shows kredsCost with sprite tag 12
				// instead of the cash cost.
				if (!Kongregate.isConnected) priceText.text = "$ " + purchaseData.purchaseCost;
				else priceText.text = purchaseData.kredsCost + " <sprite=12>";
				break;
			case SpecialPurchaseData.costTypes.GEMS:
				priceText.text = purchaseData.purchaseCost + " <sprite=4>";
				break;
			case SpecialPurchaseData.costTypes.GOLD:
				priceText.text = purchaseData.purchaseCost + " <sprite=2>";
				break;
		}

		int timeLeft = purchaseData.secsRemaining;
		// At zero or below the countdown is hidden, and only one-time offers also get the expired
		// overlay, which then makes OnClick ignore the card.
		if (timeLeft <= 0)
		{
			timeText.gameObject.SetActive(false);
			if (purchaseData.offerType == SpecialPurchaseData.offerTypes.ONE_TIME_OFFER) expiredBlock.SetActive(true);
		}
		else
		{
			// Splits the seconds into units and shows the largest nonzero unit with the one below
			// it. For example, 3725 gives 0 d, 1 h, 2 m and 5 s and reads "1h 2m".
			int days = timeLeft / 86400;
			timeLeft = timeLeft - days * 86400;

			int hours = timeLeft / 3600;
			timeLeft = timeLeft - hours * 3600;

			int minutes = timeLeft / 60;
			timeLeft = timeLeft - minutes * 60;

			if (days > 0) timeText.text = "Ends: <#39F6FF>" + days + "d " + hours + "h</color>";
			else if (hours > 0) timeText.text = "Ends: <#39F6FF>" + hours + "h " + minutes + "m</color>";
			else timeText.text = "Ends: <#39F6FF>" + minutes + "m " + timeLeft + "s</color>";
		}
		if (purchaseData.show50OffMarker) fiftyOffMarker.SetActive(true);
		else fiftyOffMarker.SetActive(false);

		if (purchaseData.showNewMarker) newMarker.SetActive(true);
		else newMarker.SetActive(false);
	}

	public void DragStart()
	{
		if (!draggable) return;
		dragDist = 0.0f;
		// Marks the group as scrolled so its next automatic cycle tick skips advancing.
		GetComponentInParent<BannerGroup>().bannerScrolled = true;
	}

	public void BannerDrag(BaseEventData eventData)
	{
		if (!draggable) return;
		PointerEventData data = (PointerEventData)eventData;
		if (data.dragging)
		{
			Vector2 pos = myRect.anchoredPosition;
			pos.x = pos.x + data.delta.x;
			dragDist = dragDist + data.delta.x;
		
			myRect.anchoredPosition = pos;
		}
	}

	public void EndDrag()
	{
		if (!draggable) return;
		// With the default 50, a drag of -60 slides the card left and a drag of 30 springs it
		// back.
		if (Mathf.Abs(dragDist) >= dragTriggerDistance)
		{
			if (dragDist > 0.0f) SlideRight();
			else SlideLeft();
		}
		else myRect.DOAnchorPos(centerPoint, slideTime); // slide back to center
	}

	public void SlideRight() 
	{
		// Triggers stay off during the tween so no new drag starts mid-slide; the Finished
		// callbacks turn them back on.
		myTriggers.enabled = false;
		Vector2 newPos = centerPoint;
		RectTransform parentRect = (RectTransform)transform.parent;
		newPos.x = newPos.x + parentRect.rect.width;
		myRect.DOAnchorPos(newPos, slideTime).OnComplete(SlideRightFinished);
	}

	public void SlideLeft() 
	{
		myTriggers.enabled = false;
		Vector2 newPos = centerPoint;
		RectTransform parentRect = (RectTransform)transform.parent;

		newPos.x = newPos.x - parentRect.rect.width;
		myRect.DOAnchorPos(newPos, slideTime).OnComplete(SlideLeftFinished);
	}

	public void SlideLeftFinished() 
	{
		myTriggers.enabled = true;
		myGroup.SlideLeft();
	}

	public void SlideRightFinished() 
	{
		myTriggers.enabled = true;
		myGroup.SlideRight();
	}

	public void SlideInFromLeft()
	{
		Vector2 newPos = centerPoint;
		RectTransform parentRect = (RectTransform)transform.parent;

		newPos.x = newPos.x - parentRect.rect.width;
		myRect.anchoredPosition = newPos;
		myRect.DOAnchorPos(centerPoint, slideTime);
	}

	public void SlideInFromRight()
	{
		Vector2 newPos = centerPoint;
		RectTransform parentRect = (RectTransform)transform.parent;

		newPos.x = newPos.x + parentRect.rect.width;
		myRect.anchoredPosition = newPos;
		myRect.DOAnchorPos(centerPoint, slideTime);
	}

	public void OnClick()
	{
		// While a deal-expiring dialog exists, clicks go to its view button instead.
		if (DealExpiringDialog.instance)
		{
			DealExpiringDialog.instance.ViewDealButton();
			return;
		}
		// Cards with the expired or disabled overlay showing ignore clicks.
		if (!expiredBlock.activeInHierarchy && !disabledBlock.activeInHierarchy) 
		{
			GetComponentInParent<BannerGroup>().ShowDeal(purchaseData);
		}
	}
}
