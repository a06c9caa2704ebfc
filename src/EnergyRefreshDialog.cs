/*
 * Spends refreshCost gems on a full energy refill when the player can afford it, otherwise brings
 * the out-of-gems dialog to the front. Either way this dialog hides.
 */
using UnityEngine;

public class EnergyRefreshDialog : MonoBehaviour
{

    public GameObject outOfGemsDialog;

    public GameObject modalBlock;

    public int refreshCost = 1;

    public void RefreshGems()
    {
        // The exact cost is allowed, so 1 gem at cost 1 refills energy and leaves 0 gems.
        if ( Player.instance.gems >= refreshCost )
        {
            Player.instance.gems -= refreshCost;
            Player.instance.energy = Player.instance.maxEnergy;
            modalBlock.SetActive(false);
        }
        else
        {
            outOfGemsDialog.SetActive(true);
            outOfGemsDialog.GetComponent<PanelHideShow>().Show();
            outOfGemsDialog.transform.SetAsLastSibling();
        }
        GetComponent<PanelHideShow>().Hide();
    }
}
