/*
 * Shows a hover tooltip for a card: after a delay it builds a tooltip object on the game canvas,
 * fills in its text and, when some card lists this card as its precursor, adds a preview of that
 * upgraded card inside it. Entering with the pointer starts the delayed ShowTooltip coroutine, and
 * leaving, disabling or destroying the component removes any current tooltip. The coroutine checks
 * pointerInBox after its wait, so a quick exit cancels the show. The tooltip is placed beside the
 * mouse, resized to fit its text and pushed back inside the canvas's right and bottom edges before
 * it scales in.
 */
#define USE_LOGS
using TMPro;

using DG.Tweening;

using CodeStage.AntiCheat.ObscuredTypes;

using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;

using System.Collections.Generic;

using UnityEngine;

using PlayFab.ClientModels;


public class CardUpgradeTooltip : MonoBehaviour, IEventSystemHandler, IPointerEnterHandler, IPointerExitHandler
{
    public float tooltipDelay = 0.5f; //Time in seconds the tooltip appears after hover;
    public string tooltipText;
    /// <summary>
    /// The live tooltip instance, or null when none is shown; ShowTooltip checks it so it does not
    /// build another while one exists.
    /// </summary>
    GameObject tooltip;
    bool pointerInBox;

    public float zOffset;

    public Card myCard;
    /// <summary>
    /// Preview card parented under the tooltip; destroying the tooltip destroys it too, after which
    /// Unity's null check lets ShowTooltip build a fresh one.
    /// </summary>
    Card upgradeCard;
    /// <summary>
    /// Cached result of the precursor search; it stays null when no card upgrades from this one, so
    /// the search runs again on every show.
    /// </summary>
    CardData upgradeData;
    public Vector3 cardPosition;

    public float extraSpace;

    public void OnPointerEnter(PointerEventData eventData)
    {
        pointerInBox = true;
        StartCoroutine(ShowTooltip());
        if (tooltip)
        {
            Destroy(tooltip);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        pointerInBox = false;
        if (tooltip)
        {
            Destroy(tooltip);
        }
    }

    public void OnDestroy()
    {
        if (tooltip)
        {
            Destroy(tooltip);
        }
    }

    public void OnDisable()
    {
        if (tooltip)
        {
            Destroy(tooltip);
        }
    }

    public IEnumerator ShowTooltip()
    {
        // WaitForSeconds counts scaled time, so multiplying by timeScale makes the wait last
        // tooltipDelay real seconds: at scale 0.5 it waits 0.25 scaled seconds, which takes 0.5
        // real seconds.
        yield return new WaitForSeconds(tooltipDelay * Time.timeScale);
        if (tooltip == null && pointerInBox)
        {
            if (upgradeData == null)
            {
                CardData myData = myCard.cardData;
                List<CardData> allCards = Factory.instance.cardDatas;
                // Takes the first card data whose precursor has the same cardName as this card.
                for (int i = 0; i < allCards.Count; i++)
                {
                    if (allCards[i].precursor && allCards[i].precursor.cardName == myData.cardName)
                    {
                        upgradeData = allCards[i];
                        break;
                    }
                }
            }
            tooltip = Factory.MakeObject("Toptip", GameCanvas.instance.gameObject);
            tooltip.transform.localScale = Vector3.one;
            Vector3 ttPos = transform.position;
            tooltip.transform.position = ttPos;

            MyUtils.Log("upgrade data = " + upgradeData + " upgradeCard = " + upgradeCard);
            if (upgradeData && upgradeCard == null)
            {
                upgradeCard = Factory.MakeCard(upgradeData);
                upgradeCard.transform.SetParent(tooltip.transform);
                upgradeCard.transform.localScale = Vector3.one;
                upgradeCard.transform.localPosition = cardPosition;
                upgradeCard.cardConfigurator.displayMode = CardConfigurator.displayModes.DECK;
                upgradeCard.ConfigureAll();
            }

            MyUtils.Log("upgrade card = " + upgradeCard);

            TextMeshProUGUI tipText = tooltip.GetComponentInChildren<TextMeshProUGUI>();

            // The result is written back to the field, so later shows find no ___ left and the
            // text is unchanged.
            tooltipText = tooltipText.Replace("___", "\n");

            tipText.text = tooltipText;
            tipText.ForceMeshUpdate();

            Vector2 pos;
            // Converts the mouse position to a local point in the canvas rect, using the UI camera
            // when one exists and the main camera otherwise.
            if (UICamera.instance)
            {
                RectTransformUtility.ScreenPointToLocalPointInRectangle(GameCanvas.instance.transform as RectTransform, Input.mousePosition, UICamera.instance.GetComponent<Camera>(), out pos);
            }
            else
            {
                RectTransformUtility.ScreenPointToLocalPointInRectangle(GameCanvas.instance.transform as RectTransform, Input.mousePosition, Camera.main, out pos);
            }

            // Offsets the tooltip 20 units right of the cursor and 1 unit down, in canvas space.
            pos.x = pos.x + 20;
            pos.y = pos.y - 1;

            tooltip.transform.position = GameCanvas.instance.transform.TransformPoint(pos);

            Vector3 wPos = tooltip.transform.position;
            wPos.z = zOffset;
            tooltip.transform.position = wPos;

            float textHeight = LayoutUtility.GetPreferredHeight(tipText.rectTransform);
            RectTransform toolTipRect = tooltip.GetComponent<RectTransform>();
            // The new height is the text's preferred height plus 40 plus extraSpace; the width is
            // kept.
            float newHeight = textHeight + 40 + extraSpace;
            toolTipRect.sizeDelta = new Vector2(toolTipRect.rect.width, newHeight);

            float tWidth = toolTipRect.rect.width;
            float tHeight = toolTipRect.rect.height;


            RectTransform canvasRect = GameCanvas.instance.GetComponent<RectTransform>();
            // If the right edge passes the canvas's right edge (rect.x + width), shifts left by
            // the overshoot: canvas x -400 and width 800, pos.x 300 and tooltip width 200 give
            // delta -100 and pos.x 200.
            if (pos.x + tWidth > (canvasRect.rect.width + canvasRect.rect.x))
            {
                float delta = (canvasRect.rect.width + canvasRect.rect.x) - (pos.x + tWidth);

                pos.x = pos.x + delta;
                tooltip.transform.position = GameCanvas.instance.transform.TransformPoint(pos);
            }

            // py is the negated value of pos.y - tHeight, which is used as the tooltip's lower
            // extent. With canvas height 600 and y -300 the limit is 300, so pos.y -200 and height
            // 150 give py 350, delta 50 and pos.y -150.
            float py = -(pos.y - tHeight);

            float totalHeight = canvasRect.rect.height + canvasRect.rect.y;

            if (py > totalHeight)
            {
                float delta = py - (totalHeight);

                pos.y = pos.y + delta;

                tooltip.transform.position = GameCanvas.instance.transform.TransformPoint(pos);
            }

            // Starts at zero scale and grows to full size over 0.2 seconds times timeScale.
            tooltip.transform.localScale = Vector3.zero;
            tooltip.transform.DOScale(1f, 0.2f * Time.timeScale);


            // Runs after every position change, so the tooltip ends with an anchored z of 0,
            // whatever world z the zOffset step produced.
            Vector3 ttAnchor = toolTipRect.anchoredPosition3D;
            ttAnchor.z = 0;
            toolTipRect.anchoredPosition3D = ttAnchor;
        }
    }
}
