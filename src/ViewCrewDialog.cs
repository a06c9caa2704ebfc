/*
 * Opens a modal view of a crew: it shows the panel and the modal block, fills the list with one
 * CrewMemberItem per member, scrolls back to the top and sets the crew name and tagline.
 */
using TMPro;
using UnityEngine;

public class ViewCrewDialog : MonoBehaviour
{
    public TextMeshProUGUI crewName;
    public TextMeshProUGUI crewTag;

    public ItemListManager itemList;
    public CrewMemberItem crewMemberItemPrefab;

    private CrewData myCrew;

    public void Show(CrewData crew)
    {
        GetComponent<PanelHideShow>().Show();

        GameCanvas.instance.ShowModalBlock();
        // The block goes last first and then the dialog, so the dialog draws above the block.
        ModalBlock.instance.transform.SetAsLastSibling();
		transform.SetAsLastSibling();

        itemList.ClearItems();
       
        myCrew = crew;

        for(int i = 0; i < myCrew.members.Count; i++)
        {
            CrewMemberItem memberItem = GameObject.Instantiate(crewMemberItemPrefab);
            memberItem.Configure(myCrew.members[i]);

            itemList.AddItem(memberItem.gameObject, 0, 0);
        }

        itemList.ScrollToBeginning();

        crewName.text = crew.crew_name;
        crewTag.text = crew.tagline;


    }
}
