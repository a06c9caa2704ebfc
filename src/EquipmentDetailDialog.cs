/*
 * Pops up one equipment item's name, rarity, description and icon. It pauses SpeedControl, when
 * one exists, while the popup is shown and resumes it on Close. The name and rarity are wrapped in
 * the rarity's color tag, and the icon backing is tinted by faction, staying white for neutral
 * items.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class EquipmentDetailDialog : MonoBehaviour
{
    public TextMeshProUGUI nameText;
    public TextMeshProUGUI rarityText;
    public TextMeshProUGUI descriptionText;

    public Image iconImage;
    public Image iconBack;

    public void Show( EquipmentData equipment )
    {
        if ( SpeedControl.instance)
        {
            SpeedControl.instance.Pause(false);
        }
        gameObject.SetActive(true);
        GetComponent<PanelHideShow>().ShowAll();
        // The rarity enum value indexes both rarityColors and rarityNames, so those arrays follow
        // the enum's order.
        int rarityIndex = (int) equipment.rarity;
        nameText.text = CardData.rarityColors[rarityIndex] + equipment.displayName + "</color>";
        rarityText.text = CardData.rarityColors[rarityIndex] +  CardData.rarityNames[rarityIndex]+" equipment</color>";
        descriptionText.text = equipment.description;
        iconImage.sprite = equipment.icon;
        if (equipment.faction != CardData.cardColors.NEUTRAL)
        {
            Color backColor = Color.white;
            // Faction colors come from CardData's second color table, indexed by the faction's
            // enum value.
            ColorUtility.TryParseHtmlString(CardData.colorStrings2[(int)equipment.faction], out backColor);
            iconBack.color = backColor;
        }
        else
        {
            iconBack.color = Color.white;
        }
    }

    public void Close()
    {
        GetComponent<PanelHideShow>().HideAll();
        if (SpeedControl.instance)
        {
            SpeedControl.instance.Resume(false);
        }
    }
}
