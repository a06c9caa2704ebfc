/*
 * Lists the player's mails followed by duels in one scrolling list, showing an empty-state mask
 * when there are none of either. Each refresh locks the list while it is rebuilt, then a 0.2
 * second coroutine unlocks it and scrolls to the start. While the panel is enabled, camera
 * controls are switched off, and each enable rebuilds the list. Delete and clear actions update
 * the list and the event button counts.
 */
using System;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class EventsPopup : MonoBehaviour
{
	public enum EventTypes {MAIL, DUELS}

	public static EventsPopup instance;

	public DuelItem duelItemPrefab;

	public MailItem mailItemPrefab;

	public ItemListManager itemList;

	public GameObject noEventsMask;

	bool started;

	public float showEventsDelay = 0.5f;

	private void Awake () {
		instance = this;
	}

	private void Start () {
		if (!started)
			ShowEvents ();
		started = true;
	}

	private void ShowEvents () {
		Refresh();
	}

	public void Refresh () {

		MyUtils.Log("showing mails", false);

		itemList.ClearItems();
		itemList.Lock();

		var mailList = MailManager.instance.mails;
		int i;
		for (i=0;i<mailList.Count;i++) {
			AddMail(mailList[i]);
		}

		var duelList = DuelsManager.instance.duels;
		for (int k=0;k<duelList.Count;k++) {
			AddDuel(duelList[k]);
		}

		if (duelList.Count + mailList.Count == 0) {
			noEventsMask.SetActive(true);
			noEventsMask.GetComponent<PanelHideShow>().Show();
		}
		else {
			noEventsMask.SetActive(false);
		}

		StartCoroutine(UnlockAction());
	}

	IEnumerator UnlockAction () {
		yield return new WaitForSeconds(0.2f);
		itemList.Unlock();
		itemList.ScrollToBeginning(false);
	}

	public void AddDuel (DuelData duelData) {
		var duelItem = Instantiate(duelItemPrefab) as DuelItem;
		duelItem.duelData = duelData;
		itemList.AddItem(duelItem.gameObject, 0, 0);
		duelItem.Configure();
	}

	public void AddMail (Mail mailData) {
		var mailItem = Instantiate(mailItemPrefab) as MailItem;
		mailItem.mail = mailData;
		mailItem.Configure();

		// Listing a mail marks it opened through MailManager, so showing the panel opens every
		// unopened mail.
		if (!mailData.opened)
			MailManager.instance.OpenMail(mailData);

		itemList.AddItem(mailItem.gameObject, 0, 0);
	}

	public void DeleteDuel(DuelItem item) {
		itemList.RemoveItem(item.gameObject);
		// The duel count passed here is the list's total item count, which includes mail rows.
		ButtonEvents.instance.UpdateCount(EventsPopup.EventTypes.DUELS, itemList.items.Count);
		Destroy(item.gameObject);
	}

	public void DeleteMail (MailItem item) {
		itemList.RemoveItem(item.gameObject);
		ButtonEvents.instance.UpdateCount(EventsPopup.EventTypes.MAIL, MailManager.instance.mails.Count);
		Destroy(item.gameObject);
	}

	private void OnEnable () {
		if (CameraController.instance)
			CameraController.instance.controlsEnabled = false;
		ShowEvents();
	}

	private void OnDisable () {
		if (CameraController.instance)
			CameraController.instance.controlsEnabled = true;
	}

	public void Close () {
		ModalBlock.instance.Hide();
		GetComponent<PanelHideShow>().Hide();
	}

	/// <summary>
	/// The modal block and then this panel are moved last among siblings so the panel draws on top
	/// of the block.
	/// </summary>
	public void Show () {

		GameCanvas.instance.ShowModalBlock();
		GameCanvas.instance.modalBlock.transform.SetAsLastSibling();
		transform.SetAsLastSibling();

		GetComponent<PanelHideShow>().Show();
	}

	public void SendMail () {
		NotifyPopup.instance.ShowMail(SendMailDialog.modes.PLAYER, string.Empty);
	}

	public void ClearCrewMail () {
		MailManager.instance.DeleteMails("crew_battle");
		Refresh();
	}

	/// <summary>
	/// Also clears all duels before rebuilding the list.
	/// </summary>
	public void ClearAllMail () {
		MailManager.instance.DeleteMails(string.Empty);
		DuelsManager.instance.ClearDuels();
		Refresh();
	}


}
