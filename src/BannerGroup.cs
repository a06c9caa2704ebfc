/*
 * Builds and rotates the offer carousel. Refresh restarts a delayed rebuild that fades out the old
 * cards, makes one Banner per purchasable offer, slides the first in and hides the rest. With two
 * or more cards, CycleBanner advances on its own every bannerCycleTime; with one, dragging is
 * turned off and no markers are shown. RefreshBanner reconfigures the shown card every second.
 * Banners call SlideLeft or SlideRight when their exit tween ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class BannerGroup : MonoBehaviour
{
	public static BannerGroup instance;

	public Banner bannerPrefab;
	public BannerWidget bannerWidget;
	SpecialPurchaseData[] purchaseDatas;
	public float bannerCycleTime = 2.0f;
	public int selectedBannerIndex = 0;
	public bool bannerScrolled = false;
	

	public SpecialPurchaseDialog dealDialog;
	public List<Banner> banners;
	public Banner visibleBanner;

	void Awake()
	{
		instance = this;
	}

	// Use this for initialization
	void Start()
	{
		Refresh(0.5f);
	}

	public void Refresh(float delay = 0f)
	{
		// Cancels any pending rebuild and the running loops, so repeated calls give one rebuild.
		StopAllCoroutines();
		StartCoroutine(DelayedRefresh(delay));
	}

	public IEnumerator DelayedRefresh(float delay)
	{
		yield return new WaitForSeconds(delay);
		MyUtils.Log("Refreshing banners", false);
		// Stops the cycle and refresh loops from the previous build so only one of each runs
		// afterwards.
		StopAllCoroutines();
		selectedBannerIndex = 0;
		if (banners != null)
		{
			for(int i = 0; i < banners.Count; i++) 
			{
				if (banners[i]) 
				{
					banners[i].GetComponent<CanvasGroup>().DOFade(0.0f, 0.5f);
					// The destroy delay matches the 0.5 s fade, so old cards vanish only once they
					// are invisible.
					Destroy(banners[i].gameObject, 0.5f);
				}
			}
		}
		banners = new List<Banner>();
		purchaseDatas = SpecialPurchaseManager.instance.purchaseDatas;
		for(int i = 0; i < purchaseDatas.Length; i++) 
		{
			if (purchaseDatas[i].isAvailableForPurchase())
			{
				Banner newBanner = Instantiate(bannerPrefab);
				newBanner.transform.SetParent(transform, false);
				banners.Add(newBanner);
				newBanner.purchaseData = purchaseDatas[i];
				newBanner.Configure();
			}
		}
		if (banners.Count > 0)
		{
			visibleBanner = banners[selectedBannerIndex];
			visibleBanner.gameObject.SetActive(true);
			visibleBanner.SlideInFromRight();
			for(int i = 1; i < banners.Count; i++) banners[i].gameObject.SetActive(false);
			if (banners.Count > 1) 
			{
				StartCoroutine(CycleBanner(bannerCycleTime));
				bannerWidget.markerCount = banners.Count;
				bannerWidget.selectedMarker = 0;
			}
			else 
			{
				banners[0].draggable = false;
				bannerWidget.markerCount = 0;
			}
			StartCoroutine(RefreshBanner(1.0f));
		}
	}

	public void SlideLeft()
	{
		int newIndex = selectedBannerIndex + 1;
		// Wraps forward. With 3 cards, index 2 goes to 0, and SlideRight takes 0 back to 2.
		if (newIndex == banners.Count) newIndex = 0; 
		banners[selectedBannerIndex].gameObject.SetActive(false);
		selectedBannerIndex = newIndex;
		banners[newIndex].Configure();
		banners[newIndex].gameObject.SetActive(true);
		banners[newIndex].SlideInFromRight();
		bannerScrolled = true;
		if (banners.Count > 1) bannerWidget.selectedMarker = selectedBannerIndex;
	}

	public void SlideRight()
	{
		int newIndex = selectedBannerIndex - 1;
		if (newIndex < 0) newIndex = banners.Count - 1; 
		banners[selectedBannerIndex].gameObject.SetActive(false);
		selectedBannerIndex = newIndex;
		banners[newIndex].gameObject.SetActive(true);
		banners[newIndex].Configure();
		banners[newIndex].SlideInFromLeft();
		bannerScrolled = true;
		if (banners.Count > 1) bannerWidget.selectedMarker = selectedBannerIndex;
	}

	public IEnumerator CycleBanner(float delay)
	{
		yield return new WaitForSeconds(delay);
		// Because SlideLeft also sets bannerScrolled, an automatic advance that finishes within
		// the interval makes the next tick skip. With the default 2 s, cards therefore advance
		// every 4 s.
		if (!bannerScrolled) 
		{
			banners[selectedBannerIndex].SlideLeft();
		}
		bannerScrolled = false;
		StartCoroutine(CycleBanner(bannerCycleTime));
	}

	public IEnumerator RefreshBanner(float delay)
	{
		yield return new WaitForSeconds(delay);
		// Reconfiguring each second refreshes the countdown text of the card on screen.
		banners[selectedBannerIndex].Configure();
		StartCoroutine(RefreshBanner(1.0f));
	}

	public void ShowDeal(SpecialPurchaseData pd)
	{
		dealDialog.gameObject.SetActive(true);
		dealDialog.purchaseData = pd;
		dealDialog.Show();
	}
}
