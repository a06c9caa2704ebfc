/*
 * Shows one piece of equipment in a selection grid. Configure sets its icon, rarity background and
 * overlays from the flags: equipped by the selected deck or by another deck, selected, not
 * equippable by the selected hero, and new. Clicks go to EquipmentDialog. Select and UnSelect fade
 * the selection overlay, and Equip and UnEquip flip the flag and reconfigure.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class EquipmentChooser : MonoBehaviour
{
    public EquipmentData equipment;

    public bool isEquipped;
    public bool isSelected;

    public Deck equippedByDeck;
    /// <summary>
    /// The deck this item is equipped in. Configure compares it with the Player's selected deck to
    /// choose between the two equipped overlays.
    /// </summary>
    public int deckID;
    public int whichSlot;

    public Image icon;
    public GameObject equippedOverlay;
    public GameObject selectedOverlay;
    /// <summary>
    /// Taken from the selection overlay in Configure, so Select and UnSelect need Configure to have
    /// run with equipment set.
    /// </summary>
    Image fadeImage;
    public Image background;
    public GameObject notEquippableOverlay;
    public GameObject equippedByOther;
    public GameObject newText;

    public void Configure()
    {
        if ( equipment )
        {
            icon.sprite = equipment.icon;

            if ( isEquipped )
            {
                if (deckID == Player.instance.selectedDeck)
                {
                    equippedOverlay.SetActive(true);
                    equippedByOther.SetActive(false);
                }
                else
                {
                    equippedOverlay.SetActive(false);
                    equippedByOther.SetActive(true);
                }
            }
            else
            {
                equippedOverlay.SetActive(false);
                equippedByOther.SetActive(false);
            }

            if ( isSelected )
            {
                selectedOverlay.SetActive(true);
            }
            else
            {
                selectedOverlay.SetActive(false);
            }
            fadeImage = selectedOverlay.GetComponent<Image>();

            Color fromColor;
            // The rarity's enum value indexes CardData's second rarity color table to tint the
            // background.
            ColorUtility.TryParseHtmlString(CardData.rarityColors2[(int)equipment.rarity], out fromColor);
            background.color = fromColor;

            if ( Player.instance.selectedHero.CanEquip(equipment))
            {
                notEquippableOverlay.SetActive(false);
            }
            else
            {
                notEquippableOverlay.SetActive(true);
            }

            // The new marker is only switched on here and in CheckNew; a click switches it off.
            if ( EquipmentManager.instance.IsNew(equipment.equipmentName, true))
            {
                newText.SetActive(true);
            }
        }
    }

    public void CheckNew()
    {
        if (EquipmentManager.instance.IsNew(equipment.equipmentName, true))
        {
            newText.SetActive(true);
        }
    }

    public void OnClick()
    {
        EquipmentDialog.instance.EquipmentSelected(this);
        newText.SetActive(false);
    }

    public void Select()
    {
        isSelected = true;
        selectedOverlay.SetActive(true);
        // DOComplete finishes any fade still running on the overlay before the new fade starts.
        fadeImage.DOComplete();
        fadeImage.DOFade(1f, 0.5f);
    }

    public void UnSelect()
    {
        isSelected = false;
        fadeImage.DOComplete();
        // The overlay is deactivated only after the fade out ends, through EndUnSelect.
        fadeImage.DOFade(0f, 0.25f).OnComplete(EndUnSelect);
    }

    void EndUnSelect()
    {
        selectedOverlay.SetActive(false);
    }

    public void Equip()
    {
        isEquipped = true;
        Configure();
    }

    public void UnEquip()
    {
        isEquipped = false;
        Configure();
    }
}
