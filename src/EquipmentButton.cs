/*
 * Shows one equipment slot's icon and tooltip, opens its detail popup on click, and plays a
 * particle effect on Activate. Configure hides the whole button when the slot is empty, except in
 * the deck scene, where the button stays with its icon hidden. Start hides it when equipment is
 * turned off globally.
 */
using UnityEngine;
using UnityEngine.UI;

public class EquipmentButton : MonoBehaviour
{
    public Image icon;

    public EquipmentData myEquipment;

    public Tooltip myTooltip;

    public ParticleSystem activateParticle;

    public void Start()
    {
        if ( !global.equipmentEnabled )
        {
            gameObject.SetActive(false);
        }
    }

    public void Configure()
    {
        gameObject.SetActive(true);

        if (myEquipment)
        {
            icon.gameObject.SetActive(true);
            icon.sprite = myEquipment.icon;
            myTooltip.tooltipText = myEquipment.GetTooltipText();
        }
        else if ( MyUtils.GetCurrentSceneName() == "deck")
        {
            icon.gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public void ButtonClicked()
    {
        if (myEquipment)
        {
            NotifyPopup.instance.ShowEquipmentDetail(myEquipment);
        }
    }

    public void Activate()
    {
        activateParticle.Play();
    }
}
