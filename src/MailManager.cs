/*
 * Keeps the player's mailbox in step with the server and pays out the attachments of opened mail.
 * Setup must run first: it creates the open queue and starts a polling coroutine. The coroutine
 * asks the server for mail counts every 5 seconds until serviceStarted is set, then every
 * pollSeconds. When the reported counts differ from the local ones, the full list is fetched and
 * rebuilt as child Mail objects. Opening a mail queues it, and each CreditStuff call pays out the
 * oldest queued mail's items.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class MailManager : MonoBehaviour {
    public static MailManager instance;
    public Mail mailPrefab;
    public List<Mail> mails;
    /// <summary>
    /// Counts from the last rebuilt list, compared with the server's figures in HasMail; OpenMail
    /// and DeleteMail adjust them between rebuilds.
    /// </summary>
    int mailCount, unopenedCount;
    public bool pollMail = true;
    public int pollSeconds = 60;

    List<Mail> mailToOpen;
    Coroutine pollRoutine;

    void Awake() {
        instance = this;
    }

    public void Setup() {
        mailToOpen = new List<Mail>();
        pollRoutine = StartCoroutine(PollMail(0));
        Persistent.instance.LoadStepFinished();
    }

    public bool serviceStarted;
    /// <summary>
    /// Each run schedules the next as a new coroutine and stores it in pollRoutine, so Stop always
    /// has the pending one to end.
    /// </summary>
    IEnumerator PollMail(float delay) {
        yield return new WaitForSeconds(delay);
        ServerManager.instance.CheckMail();
        if (serviceStarted) {
            pollRoutine = StartCoroutine(PollMail(pollSeconds));
        } else {
            pollRoutine = StartCoroutine(PollMail(5));
        }
    }

    public void HasMail(int num_mail, int num_unopened) {
        // A difference in either count triggers a full fetch. Equal counts skip it, so a change
        // that leaves both numbers the same is not picked up.
        if (num_mail != mailCount || num_unopened != unopenedCount) {
            //get the new mails
            ServerManager.instance.GetMail();
        }
    }

    public void Stop() {
        if (pollRoutine != null) StopCoroutine(pollRoutine);
        pollRoutine = null;
    }

    /// <summary>
    /// Starts again the polling that Stop ended, for a later sign-in.
    /// </summary>
    public void Resume() {
        // The null check keeps a second call from starting another polling chain while one is
        // running.
        if (pollRoutine == null) pollRoutine = StartCoroutine(PollMail(0));
    }

    public void DeleteMails(string mailType) {
        List<Mail> deleteList = new List<Mail>();
        for (int i = 0; i < mails.Count; i++) {
            // Only opened mail is deleted, so unread mail and its items are kept.
            if (mailType == string.Empty || mails[i].type == mailType) { //either delete all, or the specific type
                if (mails[i].opened) {
                    deleteList.Add(mails[i]);
                }
            }
        }
        // Deletion runs over a separate list because DeleteMail removes from mails, and removing
        // while looping over mails would skip entries.
        for (int i =0; i < deleteList.Count; i++) {
            DeleteMail (deleteList[i]);
        }
    }

    public void MailRecieved(JSONObject allMail) {
        //clean out Mail from previous poll
        if (mails != null) {
            for (int i = 0; i < mails.Count; i++) {
                Destroy(mails[i].gameObject);
            }
        }

        mails = new List<Mail>();
        mailCount = 0;
        unopenedCount = 0;

        foreach (JSONObject m in allMail.list) {
            Mail newMail = (Mail)Instantiate(mailPrefab);

            newMail.Parse(m);
            //child of mail manager
            newMail.transform.SetParent(this.transform);

            mails.Add(newMail);
            mailCount++;

            if (!newMail.opened) unopenedCount++;
        }

        if (ButtonEvents.instance) {
            // The badge shows every mail, opened or not.
            ButtonEvents.instance.UpdateCount (EventsPopup.EventTypes.MAIL, mails.Count);
		}
    }

    public void DeleteMail(Mail whichMail) {
        mails.Remove(whichMail);
        ServerManager.instance.DeleteMail (whichMail.id);
		mailCount--;
        // The Unity null check skips Destroy for a Mail whose object is already gone.
        if (whichMail) Destroy (whichMail.gameObject);
    }

    public void OpenMail(Mail whichMail) {
        // Only the first open queues the mail and tells the server; reopening does nothing.
        if (!whichMail.opened) {
            unopenedCount--;
            whichMail.opened = true;
            mailToOpen.Add(whichMail);
            ServerManager.instance.MarkMailOpened(whichMail.id);
        }
    }

    public void CreditStuff() {
		string items = string.Empty;
        // Mail is paid out in the order it was opened, one mail per call. With nothing queued,
        // items stays empty and nothing happens.
        if (mailToOpen.Count > 0) {
            items = mailToOpen[0].items;
            mailToOpen.RemoveAt(0);
        }

        if (items != null && items.Length > 0) {
            //seperate the strings
            string[] goodies = items.Split(new string[] { "\\n", "\\r\\n", "\\r" }, System.StringSplitOptions.None);

            MyUtils.Log("crediting mail stuff... items = " + items);
            for (int i = 0; i < goodies.Length; i++) {
                MyUtils.Log("this goody = " + goodies[i]);
                string[] item = goodies[i].Split(new char[] { ' ' });

                // Each entry must be exactly a count and a name split by one space, such as "500
                // gold". A count that fails to parse becomes 0, and underscores become spaces, so
                // "2 Iron_Shield" looks up "Iron Shield".
                if (item.Length == 2) {
                    int quantity;
                    int.TryParse(item[0], out quantity);
                    string itemName = item[1].Trim();
                    itemName = itemName.Replace("_", " ").Replace(@"\r",string.Empty).Replace(@"\n",string.Empty);
                    MyUtils.Log(quantity + " " + itemName + " awarded");
                    switch (itemName) {
						case "gold":
						case "Gold":
							Player.instance.gold += quantity;
							Player.instance.goldFromMails += quantity;
							MyUtils.Log ("Credited " + quantity + " gold");
							break;
						
						case "gems":
						case "Gems":
						case "gem":
						case "Gem":
							MyUtils.Log ("Credited " + quantity + " gems");
							Player.instance.gems += quantity;
							Player.instance.gemsFromMails += quantity;
							break;

						case "elo":
						case "Elo":
							MyUtils.Log ("changed player elo to " + quantity);
							// Elo is set to the count, not added.
							Player.instance.eloScore = (ObscuredInt)quantity;
							break;

						case "honor":
						case "Honor":
							MyUtils.Log ("adding " + quantity + " honor");
							Player.instance.crewHonor += quantity;
							break;

						default:
							MyUtils.Log ("Searching for item: [" + itemName + "]");
							// Other names are tried as a treasure item, then equipment, then a
							// card, and the first match wins.
							if (TreasureManager.instance.IsItem(itemName)) {
								TreasureManager.instance.AddNewItem(itemName, quantity, MyUtils.GetSeed());
								MyUtils.Log("item added to inventory");
							} else {
								EquipmentData data = EquipmentManager.instance.GetData(itemName);
								if (data) {
									MyUtils.Log ("adding " + itemName + " equipment to inventory");
									// Equipment is always added once, whatever the count.
									EquipmentManager.instance.AddEquipment (itemName, 1, true);
								} else {
									CardData cardData = Factory.GetCardData(itemName);
									if (cardData != null) {
										MyUtils.Log("card added to inventory");
										Player.instance.collection.Add (itemName, quantity, true);
									} else {
										MyUtils.LogWarning ("Unknown goody = " + itemName);
									}
								}
							}
							break;
                    }
				} 
				else {
                    MyUtils.LogWarning("Unknown goody = " + goodies[i]);
                }
            }
            // Saved once after the whole list, and only when there were items.
            PlayerSaveManager.instance.SaveImmediately(false);
        }
    }
}
