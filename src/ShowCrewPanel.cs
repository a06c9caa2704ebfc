/*
 * Fills a crew panel from a CrewData. ShowCrew stores the crew and registers the panel as the
 * shared instance. Refresh then rebuilds the member list, finds the local player's entry by a
 * case-insensitive name match, and decides which of the options, leave and mutiny buttons appear.
 * The leave and mutiny actions go through NotifyPopup confirmations, which call LeaveCrewYes or
 * MutinyYes by name on this object. MutinyYes asks CrewManager to change the player's privilege,
 * sets it locally on the stored member, and refreshes.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using SimpleJSON;

public class ShowCrewPanel : MonoBehaviour {

	/// <summary>
	/// Set in ShowCrew rather than Awake, so it stays null until a crew has been shown.
	/// </summary>
	public static ShowCrewPanel instance;

	public TextMeshProUGUI crewName;
	public TextMeshProUGUI crewTagline;
	public ItemListManager itemList;
	public CrewMemberItem memberItemPrefab;

	public CrewData myCrew;

	public SimpleButton optionsButton;
	public SimpleButton leaveCrewButton;
	public SimpleButton mutinyButton;

	public void ShowCrew(CrewData newCrew) {
		instance = this;
		myCrew = newCrew;
		Refresh();
	}

	public void UpdateCrewTagline(string tagline) {
		crewTagline.text = tagline;
	}

	public void Refresh() {

		itemList.ClearItems();
		mutinyButton.gameObject.SetActive(false);

		crewName.text = myCrew.crew_name;
		crewTagline.text = myCrew.tagline;

		optionsButton.gameObject.SetActive(false);
		leaveCrewButton.gameObject.SetActive(true);

		// Only members not marked away are counted, so absent leaders do not count against a
		// mutiny.
		int captainCount = 0;
		int quarterCount = 0;

		CrewMember me = null;

		for (int i = 0; i < myCrew.members.Count; i++) {
			CrewMemberItem newMember = Instantiate(memberItemPrefab);

			newMember.Configure(myCrew.members[i]);

			// away is read from the configured item, so Configure must run before this check.
			if (myCrew.members[i].privledge == CrewMember.privledges.CAPTAIN && !newMember.away) {
				captainCount++;
			}
			else if (myCrew.members[i].privledge == CrewMember.privledges.QUARTERMASTER && !newMember.away) {
				quarterCount++;
			}

			itemList.AddItem(newMember.gameObject);

			// A match also sets CrewSceneManager.instance.myMember, which MutinyYes relies on
			// later.
			if (myCrew.members[i].member_name.ToLower() == Player.instance.playerName.ToLower()) {
				CrewSceneManager.instance.myMember = me = myCrew.members[i];

				if (myCrew.members[i].privledge == CrewMember.privledges.CAPTAIN ||
					myCrew.members[i].privledge == CrewMember.privledges.QUARTERMASTER) {
					optionsButton.gameObject.SetActive(true);
					leaveCrewButton.gameObject.SetActive(false);
				}
				else {
					optionsButton.gameObject.SetActive(false);
					leaveCrewButton.gameObject.SetActive(true);
				}
			}
		}

		// me is only set when the player's name matched a member; if none matched, its
		// privilege is not read here.
		if (captainCount == 0 && me != null && me.privledge == CrewMember.privledges.QUARTERMASTER) {
			// Example: with no active captain and the player a quartermaster, mutiny is offered
			// even when other quartermasters are active.
			mutinyButton.gameObject.SetActive(true);
		}
		else if (captainCount == 0 && quarterCount == 0) {
			// Example: with no active captain and no active quartermaster, mutiny is offered to
			// any member, including ordinary ones.
			mutinyButton.gameObject.SetActive(true);
		}
	}

	public void LeaveCrewButton() {
		// The last argument names the method the popup invokes on this game object when the player
		// confirms.
		NotifyPopup.instance.ShowConfirmation("Leave Crew?", "Are you sure you wish to leave <color=white>" + myCrew.crew_name + "</color>?", gameObject, "LeaveCrewYes");
	}

	public void LeaveCrewYes() {
		CrewSceneManager.instance.LeaveCrew();
	}

	public void MunityButton() {
		NotifyPopup.instance.ShowConfirmation("Mutiny?", "It appears your leaders have abandonded the crew. Take position of captain?", gameObject, "MutinyYes");
	}

	public void MutinyYes() {
		// The numeric privilege 2 goes to CrewManager. The local entry is set to CAPTAIN
		// separately. It is the same object Refresh reads from the list, so the rebuilt panel
		// counts the player as captain.
		CrewManager.instance.ChangePrivilege(CrewSceneManager.instance.myMember.member_name, 2);
		NotifyPopup.instance.Show("You are now a <color=white>Captain</color> of this crew.");
		CrewSceneManager.instance.myMember.privledge = CrewMember.privledges.CAPTAIN;
		Refresh();
	}
}
