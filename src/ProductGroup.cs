/*
 * Fills an item list with one shop entry per PurchaseData the first time the object is enabled,
 * then keeps the list locked for 0.25 seconds. Later enables only unlock the list and scroll it
 * back to the start. Drag shifts the tracked rects horizontally by pointer delta times
 * dragSensitvity, clamped to minDragX..maxDragX. PanelClosing passes the close on to every listed
 * item that has a ProductConfigurator.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System.Collections;

public class ProductGroup : MonoBehaviour {

	public ProductConfigurator shopPrefab;
	
	public float productSpacing = 5;
	public PurchaseData[] purchaseDatas;
	ProductConfigurator[] shopItems;
	RectTransform[] shopRects;
	public float dragSensitvity = 0.6f;
	float minDragX;
	float maxDragX;
	float curDragX;

	public RectMask2D rectMask;
	public ItemListManager itemListManager;

	void Start(){
		// OnEnable has already run before Start, so this call takes the already-populated branch,
		// which unlocks the list and scrolls it to the beginning.
		OnEnable();
	}

	bool populated = false;

	void OnEnable(){

		if(!populated){
			itemListManager.Lock();

			shopItems = new ProductConfigurator[purchaseDatas.Length];
			shopRects = new RectTransform[purchaseDatas.Length];
			for(int i = 0; i < purchaseDatas.Length; i++){
				shopItems[i] = Instantiate(shopPrefab) as ProductConfigurator;
				shopItems[i].purchaseData = purchaseDatas[i];
				itemListManager.AddItem(shopItems[i].gameObject);

			}

			// Stops any earlier unlock timer so only one is pending.
			StopAllCoroutines();
			StartCoroutine(Unlock());

			populated = true;
		} else {
			itemListManager.Unlock();
			itemListManager.ScrollToBeginning(false);
		}

	}

	IEnumerator Unlock(){
		yield return new WaitForSeconds(0.25f);
		itemListManager.Unlock();
	}


	public void Drag(BaseEventData eventData){
		
		PointerEventData pointerData = (PointerEventData)eventData;
		float movePos = pointerData.delta.x * dragSensitvity;
		curDragX += movePos;
		
		//check bounds
		if(curDragX < minDragX){
			// Overshoot is taken off the move. For example, with maxDragX 0, curDragX -2 and
			// movePos 5, curDragX reaches 3, so movePos becomes 2 and curDragX is clamped to 0.
			movePos += minDragX - curDragX;
			curDragX = minDragX;
		} else if(curDragX > maxDragX){
			movePos += maxDragX - curDragX;
			curDragX = maxDragX;
		} 
		
		for(int i = 0; i < shopRects.Length; i++ ){
			// Null entries are skipped.
			if(shopRects[i]){
				Vector2 newPos = shopRects[i].anchoredPosition;
				newPos.x += movePos;
				shopRects[i].anchoredPosition = newPos;
			}
		}
		
	}

	public void PanelClosing(){
		List<GameObject> items = itemListManager.items;
		for(int i = 0; i < items.Count; i++){
			ProductConfigurator productConfigurator = items[i].GetComponent<ProductConfigurator>();
			if(productConfigurator){
				productConfigurator.PanelClosing();
			}
		}
	}

}
