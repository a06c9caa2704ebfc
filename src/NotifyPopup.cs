/*
 * Opens the game's popups and dialogs on demand, making one live copy of each from an
 * inspector-assigned prefab on first use and reusing that copy afterwards. Every Show method
 * follows the same path: create and parent the copy under GameCanvas.instance if it is missing,
 * activate it, then hand the arguments to the dialog's own Show method or fields. Callers reach it
 * through the static instance set in Awake, so Awake must run before any call, and
 * GameCanvas.instance must exist when a dialog is first created. Show and ShowNeedRefresh share
 * one PopupDialog copy, so whichever runs last sets its contents.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using UnityEngine.UI;

public class NotifyPopup : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; if more than one NotifyPopup wakes, the last one to wake is the one callers
    /// reach.
    /// </summary>
    public static NotifyPopup instance;

    /// <summary>
    /// Prefab references are set in the inspector and are only read when the matching live copy is
    /// missing.
    /// </summary>
    public PopupDialog popupPrefab;
    public NavigationPrompt navigateDialogPrefab;
    public NavigationPrompt navigateDialogSmallPrefab;
    public NavigationPrompt forceNavigateDialogPrefab;
    public GameObject needDownloadDialogPrefab;
    public ConfirmationDialog confirmationDialogPrefab;
    public SendMailDialog mailDialogPrefab;
    public QuestUI challengesPopupPrefab;
    public OptionsMenu optionsMenuPrefab;
    public DevOptions devOptionsPrefab;
    public HeroDetail heroDetailPrefab;
    public CardDetailDialog cardDetailPrefab;
    public VisionPopup visionPopupPrefab;
    public EventsPopup eventsPopupPrefab;
    public CardOpenDialog cardOpenDialogPrefab;
    public SacrificeDialog sacrificeDialogPrefab;
    public LevelUpPopup levelUpPopupPrefab;
    public GameObject creditsPopupPrefab;
    public DealExpiringDialog dealExpiringDialogPrefab;
    public MessagesPanel messagesDialogPrefab;
    public LinkAccountDialog linkAccountDialogPrefab;
    public LinkEnterCodeDialog linkEnterCodeDialogPrefab;
    public SelectArmyDialog selectArmyDialogPregab;
    public RateUsDialog rateUsDialogPrefab;
    public EquipmentDetailDialog equipmentDetailDialogPrefab;
    public ChoiceDialog choiceDialogPrefab;
    public RatingsAboutDialog ratingsAboutPrefab;

    /// <summary>
    /// Live copies, one per prefab, created lazily. Unity's == null is also true for a destroyed
    /// object, so a copy destroyed with its canvas is rebuilt on the next call.
    /// </summary>
    PopupDialog popup;
    NavigationPrompt navigateDialog;
    NavigationPrompt navigateDialogSmall;
    NavigationPrompt forceNavigateDialog;
    GameObject needDownloadDialog;
    ConfirmationDialog confirmationDialog;
    SendMailDialog mailDialog;
    QuestUI challengesPopup;
    OptionsMenu optionsMenu;
    DevOptions devOptions;
    HeroDetail heroDetail;
    CardDetailDialog cardDetail;
    VisionPopup visionPopup;
    EventsPopup eventsPopup;
    CardOpenDialog cardOpenDialog;
    SacrificeDialog sacrificeDialog;
    LevelUpPopup levelUpPopup;
    GameObject creditsPopup;
    DealExpiringDialog dealExpiring;
    MessagesPanel messagesDialog;
    LinkAccountDialog linkAccountDialog;
    LinkEnterCodeDialog linkEnterCodeDialog;
    SelectArmyDialog selectArmyDialog;
    RateUsDialog rateUsDialog;
    EquipmentDetailDialog equipmentDetailDialog;
    ChoiceDialog choiceDialog;
    RatingsAboutDialog ratingsAboutDialog;

	private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Text-only popup with no header and no footer text. objToMessage and message are passed
    /// straight through to PopupDialog.Show along with the true flag.
    /// </summary>
    public void Show(string text, GameObject objToMessage = null, string message = null)
    {
        if (popup == null) {
            popup = Instantiate<PopupDialog>(popupPrefab);
            // Passing false keeps the prefab's local position, scale and anchors relative to the
            // canvas instead of preserving its world placement.
            popup.transform.SetParent(GameCanvas.instance.transform, false);
        }

        // This activates the live copy, so a copy that was hidden and deactivated earlier is
        // shown again.
        popup.gameObject.SetActive(true);
        popup.Show(string.Empty, text, string.Empty, true, objToMessage, message);
    }
    
    /// <summary>
    /// Sets the copy's message and header, then calls Configure, then stores the target scene and
    /// plays the PanelHideShow show animation. Unlike the small and forced variants, this one is
    /// not moved to the front of the canvas.
    /// </summary>
    public void ShowNavigate(string header, string message, string scene)
    {
        if (navigateDialog == null)
        {
            navigateDialog = Instantiate<NavigationPrompt>(navigateDialogPrefab);
            navigateDialog.transform.SetParent(GameCanvas.instance.transform, false);
        }

        navigateDialog.gameObject.SetActive(true);
        navigateDialog.message = message;
        navigateDialog.header = header;
        // Configure runs after header and message are assigned; navigateTo is assigned only after
        // it returns.
        navigateDialog.Configure();
        navigateDialog.navigateTo = scene;
        navigateDialog.GetComponent<PanelHideShow>().Show();
    }

    /// <summary>
    /// Same steps as ShowNavigate but on its own smaller copy, so both can be open at once.
    /// </summary>
    public void ShowNavigateSmall(string header, string message, string scene)
    {
        if (navigateDialogSmall == null)
        {
            navigateDialogSmall = Instantiate<NavigationPrompt>(navigateDialogSmallPrefab);
            navigateDialogSmall.transform.SetParent(GameCanvas.instance.transform, false);
        }

        navigateDialogSmall.gameObject.SetActive(true);
        // Later siblings draw over earlier ones in Unity UI, so this puts the prompt in front of
        // every other canvas child, including dialogs opened earlier.
        navigateDialogSmall.transform.SetAsLastSibling();
        navigateDialogSmall.message = message;
        navigateDialogSmall.header = header;
        navigateDialogSmall.Configure();
        navigateDialogSmall.navigateTo = scene;
        navigateDialogSmall.GetComponent<PanelHideShow>().Show();
    }

    /// <summary>
    /// Third separate NavigationPrompt copy with the same steps as ShowNavigateSmall, also brought
    /// to the front.
    /// </summary>
    public void ShowForceNavigate(string header, string message, string scene) {
        if (forceNavigateDialog == null) {
            forceNavigateDialog = Instantiate<NavigationPrompt>(forceNavigateDialogPrefab);
            forceNavigateDialog.transform.SetParent(GameCanvas.instance.transform, false);
        }

        forceNavigateDialog.gameObject.SetActive(true);
        forceNavigateDialog.transform.SetAsLastSibling();
        forceNavigateDialog.message = message;
        forceNavigateDialog.header = header;
        forceNavigateDialog.Configure();
        forceNavigateDialog.navigateTo = scene;
        forceNavigateDialog.GetComponent<PanelHideShow>().Show();
    }
    
    /// <summary>
    /// Reuses the same PopupDialog copy as Show, so any text popup open at that moment has its
    /// contents replaced by this message.
    /// </summary>
    public void ShowNeedRefresh()
    {
        if (popup == null) {
            popup = Instantiate<PopupDialog>(popupPrefab);
            popup.transform.SetParent(GameCanvas.instance.transform, false);
        }
        
        popup.gameObject.SetActive(true);
        // The false flag differs from Show's true, and no object is given to message.
        popup.Show("Client Updated", "Game client has been updated. Your progress has been saved, please refresh this page to update.", string.Empty, false, null, string.Empty);
    }
    
    /// <summary>
    /// Activates the dialog, puts up the modal block, calls ServerManager's BattleEnd, then orders
    /// the block and the dialog on the canvas.
    /// </summary>
    public void ShowNeedDownload()
    {
        if (needDownloadDialog == null) {
            needDownloadDialog = Instantiate<GameObject>(needDownloadDialogPrefab);
            needDownloadDialog.transform.SetParent(GameCanvas.instance.transform, false);
        }

        needDownloadDialog.SetActive(true);
        GameCanvas.instance.ShowModalBlock();
        ServerManager.instance.BattleEnd();
        // The block is moved to the front first and the dialog after it, so the dialog ends up
        // above the block and the rest of the canvas stays behind the block. Swapping these two
        // SetAsLastSibling calls would hide the dialog under the block.
        ModalBlock.instance.transform.SetAsLastSibling();
        needDownloadDialog.GetComponent<PanelHideShow>().Show();
        needDownloadDialog.transform.SetAsLastSibling();
    }
    
    /// <summary>
    /// yesFunction and noFunction are strings handed unchanged to ConfirmationDialog.Show together
    /// with objToMessage; noFunction defaults to an empty string.
    /// </summary>
    public void ShowConfirmation(string header, string text, GameObject objToMessage, string yesFunction, string noFunction = "")
    {
        if (confirmationDialog == null) {
            confirmationDialog = Instantiate<ConfirmationDialog>(confirmationDialogPrefab);
            confirmationDialog.transform.SetParent(GameCanvas.instance.transform, false);
        }

        confirmationDialog.gameObject.SetActive(true);
        confirmationDialog.Show(header, text, objToMessage, yesFunction, noFunction);
    }
    
    /// <summary>
    /// The mail mode and target name go straight to SendMailDialog.Show; nothing is checked here.
    /// </summary>
    public void ShowMail(SendMailDialog.modes mailMode, string targetName)
    {
        if (mailDialog == null) {
            mailDialog = Instantiate<SendMailDialog>(mailDialogPrefab);
            mailDialog.transform.SetParent(GameCanvas.instance.transform, false);
        }

        mailDialog.gameObject.SetActive(true);
        mailDialog.Show(mailMode, targetName);
    }
    
    /// <summary>
    /// The field is named challengesPopup but holds a QuestUI copy.
    /// </summary>
    public void ShowChallenges() 
    {
        if (challengesPopup == null) {
            challengesPopup = Instantiate<QuestUI>(challengesPopupPrefab);
            challengesPopup.transform.SetParent(GameCanvas.instance.transform, false);
        }

        challengesPopup.gameObject.SetActive(true);
        challengesPopup.Show();
    }
    
    public void ShowOptionsMenu() 
    {
        if (optionsMenu == null) {
            optionsMenu = Instantiate<OptionsMenu>(optionsMenuPrefab);
            optionsMenu.transform.SetParent(GameCanvas.instance.transform, false);
        }

        optionsMenu.gameObject.SetActive(true);
        optionsMenu.Show();
    }
    
    public void ShowDevOptions()
    {
        if (devOptions == null) {
            devOptions = Instantiate<DevOptions>(devOptionsPrefab);
            devOptions.transform.SetParent(GameCanvas.instance.transform, false);
        }

        devOptions.gameObject.SetActive(true);
        devOptions.Show();
    }
    
    /// <summary>
    /// heroLevelOverride is forwarded as is; this method does not interpret it.
    /// </summary>
    public void ShowHeroDetail(HeroData hero, int heroLevelOverride)
    {
        if (heroDetail == null) {
            heroDetail = Instantiate<HeroDetail>(heroDetailPrefab);
            heroDetail.transform.SetParent(GameCanvas.instance.transform, false);
        }

        heroDetail.gameObject.SetActive(true);
        heroDetail.Show(hero, heroLevelOverride);
    }
    
    public void ShowCardDetail(CardData card)
    {
        if (cardDetail == null) {
            cardDetail = Instantiate<CardDetailDialog>(cardDetailPrefab);
            cardDetail.transform.SetParent(GameCanvas.instance.transform, false);
        }

        cardDetail.gameObject.SetActive(true);
        cardDetail.Show(card);
    }

    /// <summary>
    /// Uses the generic Instantiate through type inference, the same as the explicit
    /// Instantiate&lt;T&gt; calls above.
    /// </summary>
    public void ShowVision(MissionData mission)
    {
        if (visionPopup == null)
        {
            visionPopup = Instantiate(visionPopupPrefab);
            visionPopup.transform.SetParent(GameCanvas.instance.transform, false);
        }

        visionPopup.gameObject.SetActive(true);
        visionPopup.Show(mission);
    }

    public void ShowEvents()
    {
        if (eventsPopup == null)
        {
            eventsPopup = Instantiate(eventsPopupPrefab);
            eventsPopup.transform.SetParent(GameCanvas.instance.transform, false);
        }

        eventsPopup.gameObject.SetActive(true);
        eventsPopup.Show();
    }

    public void ShowCardOpen()
    {
        if (cardOpenDialog == null)
        {
            cardOpenDialog = Instantiate(cardOpenDialogPrefab);
            cardOpenDialog.transform.SetParent(GameCanvas.instance.transform, false);
        }

        cardOpenDialog.gameObject.SetActive(true);
        cardOpenDialog.Show();
    }
    
    public void ShowSacrifice(CardData cd)
    {
        if (sacrificeDialog == null)
        {
            sacrificeDialog = Instantiate(sacrificeDialogPrefab);
            sacrificeDialog.transform.SetParent(GameCanvas.instance.transform, false);
        }

        sacrificeDialog.gameObject.SetActive(true);
        sacrificeDialog.Show(cd);
    }
    
    public void ShowLevelUp()
    {
        if (levelUpPopup == null)
        {
            levelUpPopup = Instantiate(levelUpPopupPrefab);
            levelUpPopup.transform.SetParent(GameCanvas.instance.transform, false);
        }

        levelUpPopup.gameObject.SetActive(true);
        levelUpPopup.Show();
    }

    /// <summary>
    /// The credits prefab is a bare GameObject, so gameObject below is the object itself.
    /// </summary>
    public void ShowGameCredits()
    {
        if (creditsPopup == null)
        {
            creditsPopup = Instantiate(creditsPopupPrefab);
            creditsPopup.transform.SetParent(GameCanvas.instance.transform, false);
        }

        creditsPopup.gameObject.SetActive(true);
        // Calls ShowAll on PanelHideShow where the navigation prompts call Show.
        creditsPopup.GetComponent<PanelHideShow>().ShowAll();
    }
    
    /// <summary>
    /// Field name dealExpiring pairs with dealExpiringDialogPrefab.
    /// </summary>
    public void ShowDealExpiring(SpecialPurchaseData pd) 
    {
        if (dealExpiring == null) {
            dealExpiring = Instantiate<DealExpiringDialog>(dealExpiringDialogPrefab);
            dealExpiring.transform.SetParent(GameCanvas.instance.transform, false);
        }
        
        dealExpiring.gameObject.SetActive(true);
        dealExpiring.Show(pd);
    }

    /// <summary>
    /// Opens the MessagesPanel copy; the method name and field name differ.
    /// </summary>
    public void ShowChat()
    {
        if (messagesDialog == null)
        {
            messagesDialog = Instantiate(messagesDialogPrefab);
            messagesDialog.transform.SetParent(GameCanvas.instance.transform, false);
        }

        messagesDialog.gameObject.SetActive(true);
        messagesDialog.Show();
    }

    public void ShowLinkAccount() {
        if (linkAccountDialog == null)
        {
            linkAccountDialog = Instantiate(linkAccountDialogPrefab);
            linkAccountDialog.transform.SetParent(GameCanvas.instance.transform, false);
        }

        linkAccountDialog.gameObject.SetActive(true);
        linkAccountDialog.Show();
    }

    public void ShowEnterLink()
    {
        if (linkEnterCodeDialog == null)
        {
            linkEnterCodeDialog = Instantiate(linkEnterCodeDialogPrefab);
            linkEnterCodeDialog.transform.SetParent(GameCanvas.instance.transform, false);
        }

        linkEnterCodeDialog.gameObject.SetActive(true);
        linkEnterCodeDialog.Show();
    }

    /// <summary>
    /// Creates the copy from selectArmyDialogPregab, the prefab field with that spelling.
    /// </summary>
    public void ShowSelectArmy()
    {
        if (selectArmyDialog == null)
        {
            selectArmyDialog = Instantiate(selectArmyDialogPregab);
            selectArmyDialog.transform.SetParent(GameCanvas.instance.transform, false);
        }

        selectArmyDialog.gameObject.SetActive(true);
        selectArmyDialog.Show();
    }

    public void ShowRateUs()
    {
        if (rateUsDialog == null)
        {
            rateUsDialog = Instantiate(rateUsDialogPrefab);
            rateUsDialog.transform.SetParent(GameCanvas.instance.transform, false);
        }

        rateUsDialog.gameObject.SetActive(true);
        rateUsDialog.Show();
    }

    public void ShowEquipmentDetail(EquipmentData equipment)
    {
        if (equipmentDetailDialog == null)
        {
            equipmentDetailDialog = Instantiate(equipmentDetailDialogPrefab);
            equipmentDetailDialog.transform.SetParent(GameCanvas.instance.transform, false);
        }

        equipmentDetailDialog.gameObject.SetActive(true);
        equipmentDetailDialog.Show(equipment);
    }

    /// <summary>
    /// Three labels pair with three handler strings by position: choice1 with onOne, choice2 with
    /// onTwo, choice3 with onThree, all sent to target.
    /// </summary>
    public void ShowChoiceDialog(string header, string body, string choice1, string choice2, string choice3, GameObject target, string onOne, string onTwo, string onThree)
    {
        if (choiceDialog == null)
        {
            choiceDialog = Instantiate<ChoiceDialog>(choiceDialogPrefab);
            choiceDialog.transform.SetParent(GameCanvas.instance.transform, false);
        }

        choiceDialog.gameObject.SetActive(true);
        choiceDialog.Show(header, body, choice1, choice2, choice3, target, onOne, onTwo, onThree);
    }

    /// <summary>
    /// Field ratingsAboutPrefab creates the ratingsAboutDialog copy.
    /// </summary>
    public void ShowAboutRatings()
    {
        if (ratingsAboutDialog == null)
        {
            ratingsAboutDialog = Instantiate<RatingsAboutDialog>(ratingsAboutPrefab);
            ratingsAboutDialog.transform.SetParent(GameCanvas.instance.transform, false);
        }

        ratingsAboutDialog.gameObject.SetActive(true);
        ratingsAboutDialog.Show();
    }
}
