using UnityEngine;

public class SpecialPurchaseData : MonoBehaviour {

	public enum costTypes {
		CASH=0,
		GEMS,
		GOLD
	}
	public enum offerTypes {
		ONE_TIME_OFFER,
		SINGLETON,
		REPEATING,
		SINGLE_PURCHASE
	}
	public string title;
	public string productName;
	public string paymentWallName;
	public string description;
	public string successString;
	public string successString2;
	public string extendedDescription;
	public float purchaseCost = 0;
	public costTypes costType = costTypes.CASH;
	public Sprite itemImageLeft;
	public Sprite itemImageRight;
	public Sprite purchaseImage;
	public Sprite backgroundImage;
	public int kredsCost = 0;
	public offerTypes offerType = offerTypes.ONE_TIME_OFFER;
	public int offerSeconds;
	public int gemsAwarded;
	public int packsAwarded;
	public float xpBonus;
	public float goldBonus;
	public int dailyGemBonus;
	public Pack purchasePack;
	public bool show50OffMarker;
	public bool showNewMarker;
    public bool unlockPremiumHero;    
	public int[] unlockCardBacks;

	/// <summary>
	/// Decides whether the offer icon can be bought right now, based on offer type and the saved
	/// purchase or game start times.
	/// </summary>
	public bool isAvailableForPurchase(){
		switch(offerType){
		case offerTypes.SINGLETON:	//available again once offerSeconds have passed since the last purchase
			// With offerSeconds 3600, the offer reopens once more than an hour has passed since
			// the stored purchase time.
			System.DateTime now = SystemTime.Now;
			System.DateTime purchaseTime = SpecialPurchaseManager.instance.GetPurchaseTime(this);
			System.TimeSpan offsetTime = now.Subtract(purchaseTime);
			double secondsElapsed = offsetTime.TotalSeconds;
			if(secondsElapsed > (double)offerSeconds){
				return true;
			}
			break;
		case offerTypes.ONE_TIME_OFFER:	//offer shows one time only - icon is available for a certain number of seconds after game start
			if(SpecialPurchaseManager.instance.CheckPurchasedOnce(this)){
				return false;
			}
			// The purchase window is counted from the game start time rather than from the
			// purchase, so it closes for good at start plus offerSeconds.
			System.DateTime expireDateTime = Player.instance.gameStartTime.AddSeconds(offerSeconds);
			if(SystemTime.Now > expireDateTime){
				return false;
			}
			return true;
		case offerTypes.REPEATING:	//icon is always available - only the bonus has an expiration time
			// A repeating offer cannot be bought again while its bonus is still active.
			return !SpecialPurchaseManager.instance.CheckActive(this);
		case offerTypes.SINGLE_PURCHASE: //purchase one time only
			if(SpecialPurchaseManager.instance.CheckPurchasedOnce(this)){
				return false;
			}
			return true;
		default:
			MyUtils.LogError("Unkown offer type in SpecialPurchaseData");
			break;
		}
		return false;
	}

	/// <summary>
	/// A value of -1 means no countdown. For ONE_TIME_OFFER the result goes negative once the
	/// window has passed.
	/// </summary>
	public int secsRemaining{
		get {
			switch(offerType){
			case offerTypes.SINGLETON:
				return -1;
			case offerTypes.REPEATING:	//icon is always available - only the bonus has an expiration time
				return -1;
			case offerTypes.ONE_TIME_OFFER:	//icon is available for a certain number of seconds after game start
				System.DateTime expireDateTime = Player.instance.gameStartTime.AddSeconds(offerSeconds);
				System.TimeSpan offsetTime = expireDateTime.Subtract(SystemTime.Now);
				double secondsRemaining = offsetTime.TotalSeconds;
				return (int)secondsRemaining;
			}
			return -1;
		}
	}

	public bool bonusActive {
		get {
			switch(offerType){
			case offerTypes.SINGLETON:	//there is no bonus time
				return false;
			case offerTypes.ONE_TIME_OFFER:	//there is no bonus time
				return false;
			case offerTypes.REPEATING:	//icon is always available - only the bonus has an expiration time
				System.DateTime now = SystemTime.Now;
				System.DateTime purchaseTime = SpecialPurchaseManager.instance.GetPurchaseTime(this);
				System.TimeSpan offsetTime = now.Subtract(purchaseTime);
				double secondsElapsed = offsetTime.TotalSeconds;
				// With offerSeconds 86400, the bonus runs for 24 hours after the stored purchase
				// time.
				if(secondsElapsed < (double)offerSeconds) {
					return true;
				}else{
					return false;
				}
			}
			return false;
		}
	}
}
