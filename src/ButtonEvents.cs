/*
 * Shows the combined number of pending duels and mails in one label. Start seeds both counts from
 * the DuelsManager and MailManager lists, then asks DuelsManager to load duels. UpdateCount
 * replaces one count and redraws the sum.
 */
using TMPro;
using UnityEngine;

public class ButtonEvents : MonoBehaviour {
    public static ButtonEvents instance;

    public TextMeshProUGUI eventCounter;    //assign in inspector

    private int duelsCount;
    private int mailCount;

    private void Awake() {
        instance = this;
    }

    void Start() {
        duelsCount = DuelsManager.instance.duels.Count;
        mailCount = MailManager.instance.mails.Count;
        eventCounter.text = (duelsCount + mailCount).ToString();
        DuelsManager.instance.LoadDuels();
    }

    /// <summary>
    ///     Used to update the events counter text
    /// </summary>
    public void UpdateCount(EventsPopup.EventTypes countType, int newCount) {
        // Every type other than DUELS is counted as mail.
        if (countType == EventsPopup.EventTypes.DUELS) {
            duelsCount = newCount;
        } else {
            mailCount = newCount;
        }

        eventCounter.text = (duelsCount + mailCount).ToString();
    }
}
