/*
 * Fills a store product panel from its PurchaseData: text, image, amount, a price label for the
 * cost type, an optional 3D model scaled in with DOTween, a pack image and a fame-level lock.
 * BuyButtonClicked disables the button and passes this panel to StoreSceneManager, which can turn
 * it back on through EnableButton. CanAfford checks the cost against the player's gems or gold.
 * PanelClosing hides the model and OnEnable shows it again.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;

public class ProductConfigurator : MonoBehaviour
{
    public TextMeshProUGUI titleText;
    public Image productImage;
    public TextMeshProUGUI countText;
    public TextMeshProUGUI priceText;
    public TextMeshProUGUI bigText;
    public PurchaseData purchaseData;
    public TextMeshProUGUI descriptionText;
    public GameObject modelLocation;
    public Image packImage;
    public Image productFrame;
    GameObject worldObject;
    public GameObject levelLock;
    public SimpleButton purchaseButton;


    // Use this for initialization
    public void Start ()
    {
        PurchaseData data = purchaseData;
        titleText.text = data.shopTitle;
        descriptionText.text = data.description;
        titleText.color = data.titleColor;
        if (bigText)
        {
            bigText.text = data.bigDescription;
        }
        if (data.productImage)
        {
            productImage.sprite = data.productImage;
        } else
        {
            productImage.gameObject.SetActive(false);
        }
        
        countText.text = "x" + data.amountRecieved;
        
        if (data.objectModel != null)
        {
            if (worldObject)
            {

                // Start is public and can run again, so any earlier model is destroyed before a
                // new one is made.
                Destroy(worldObject.gameObject);
            }
            worldObject = Instantiate(data.objectModel);
            worldObject.transform.SetParent(modelLocation.transform, false);
            worldObject.SetLayerRecursively(8);
            // Kills any tween still running on the transform, then grows the model from zero to
            // full size over 0.3 seconds.
            worldObject.transform.DOKill();
            worldObject.transform.localScale = Vector3.zero;
            worldObject.transform.DOScale(1f, 0.3f);
        }

        switch (data.costType)
        {
            case PurchaseData.costTypes.CASH:
                // A cash price shows a kreds amount with a TextMesh Pro sprite tag when Kongregate
                // is connected, and otherwise a dollar amount.
                if (Kongregate.isConnected)
                {
                    priceText.text = data.kredsCost + " <sprite=12>";
                } else
                {
                    priceText.text = "$" + data.purchaseCost;
                }
                
                break;
            case PurchaseData.costTypes.GEMS:
                priceText.text = data.purchaseCost.ToString() + " <sprite=4>";
                break;
            case PurchaseData.costTypes.GOLD:
                priceText.text = data.purchaseCost.ToString() + " <sprite=2>";
                break;
        }

        if (data.packSprite)
        {
            packImage.gameObject.SetActive(true);
            packImage.sprite = data.packSprite;
            productFrame.enabled = false;
            countText.gameObject.SetActive(false);
        } else
        {
            packImage.gameObject.SetActive(false);
        }

        if (levelLock)
        {
            // A levelLock of 0 or less never locks. With levelLock 5, a computed level of 4 shows
            // the lock and its message, and level 5 hides it.
            if(data.levelLock > 0)
            {
                int level = EloRewards.instance.GetLevel((int)Player.instance.bountyXP);
                if (level >= data.levelLock)
                {
                    levelLock.SetActive(false);
                } else
                {
                    levelLock.SetActive(true);
                    TextMeshProUGUI levelLockText = levelLock.GetComponentInChildren<TextMeshProUGUI>();
                    levelLockText.text = "Reach <color=white>Fame level " + data.levelLock + "</color> in the <color=white>Arena</color> to unlock";
                }
            } else
            {
                levelLock.SetActive(false);
            }
            
        }

        if (purchaseButton)
        {
            purchaseButton.Enable();
        }

    }

    public void BuyButtonClicked()
    {
        if(purchaseButton)
        {
            purchaseButton.Disable();
        }
        StoreSceneManager.instance.BuyButtonClicked(this);
    }

    public void EnableButton()
    {
        if (purchaseButton)
        {
            purchaseButton.Enable();
        }
    }

    public bool CanAfford()
    {
        // Cash items return true with no balance check; the test is >=, so 50 gems against a cost
        // of 50 pass, and any unlisted cost type returns false.
        switch (purchaseData.costType)
            {
                case PurchaseData.costTypes.CASH:
                    return true;
                    
                case PurchaseData.costTypes.GEMS:
                    if (Player.instance.gems >= purchaseData.purchaseCost)
                    {
                         return true;
                    }
                    break;
                case PurchaseData.costTypes.GOLD:
                    if (Player.instance.gold >= purchaseData.purchaseCost)
                    {
                         return true;
                    }
                    break;
                   
            }

        return false;
    }

    public void PanelClosing()
    {
        if (worldObject)
        {
            // Hides the model with the panel, since the model is not affected by the panel's own
            // hiding.
            worldObject.SetActive(false);
        }

    }

    private void OnEnable()
    {
        if (worldObject)
        {
            worldObject.SetActive(true);
        }
    }
}
