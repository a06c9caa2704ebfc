/*
 * Runs the scripted dialogue shown before a mission and after a win or loss, with one speaker
 * portrait on each side of a dialog panel. StartTalk checks that the mission has lines for the
 * mode, picks the left and right actors, sets up their portraits and name plates, and shows the
 * first line through UpdateTalk. ContinueButton moves talkStep forward and either shows the next
 * line or fades out into CloseTalk. Every exit, including the early ones in StartTalk and
 * SkipTalk, ends in CloseTalk. CloseTalk restores camera control, sends TALK_COMPLETE to notifyFSM
 * and deactivates the object.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;

public class TalkMaker : MonoBehaviour
{

	public enum Modes { PRE_MISSION, MISSION_WON, MISSION_LOST };
	/// <summary>
	/// Set in both Awake and OnEnable. CloseTalk deactivates this object, so a later re-enable
	/// assigns the instance again.
	/// </summary>
	public static TalkMaker instance;
	public Image leftPortrait;
	public Image leftBackground;
	public Image leftClippedForeground;
	public GameObject leftPortraitMask;
	public Image rightPortrait;
	public Image rightBackground;
	public Image rightClippedForeground;
	public GameObject rightPortraitMask;
	public GameObject skipButton;
	/// <summary>
	/// Grandparent of the portrait Image. This is the object that is shown, hidden and
	/// scale-animated as a whole.
	/// </summary>
	private GameObject leftPortraitObj;
	private GameObject rightPortraitObj;
	/// <summary>
	/// Index into the missionData actor arrays for the side, or -1 when no actor is on that side.
	/// </summary>
	public int leftActorID;
	public int rightActorID;
	public TextMeshProUGUI talkText;
	public GameObject leftHeroName;
	public GameObject rightHeroName;
	private TextMeshProUGUI leftHeroNameText;
	private TextMeshProUGUI rightHeroNameText;
	public Typewriter typewriter;
	public GameObject modalBlock;
	public PlayMakerFSM notifyFSM;
	public AudioClip startTalkSound;
	public string startTalkSoundName;
	public float startTalkVoume = 0.5f;

	public Ease portraitAnimEase;
	public float portraitAnimTime = 0.35f;

	public MissionData missionData;
	private MissionGroup missionGroup;

	/// <summary>
	/// Tint for the portrait of whoever is not speaking; it is set to dark grey in Awake.
	/// </summary>
	private Color dimColor;

	public CanvasGroup talkGroup;
	public GameObject textBox;
	public GameObject okButton;
	public Modes mode;

	/// <summary>
	/// Anchored positions captured in Awake. Per-actor portrait offsets are added to these, so the
	/// offsets never add up across talks.
	/// </summary>
	private Vector2 leftPortraitDefaultPos;
	private Vector2 rightPortraitDefaultPos;

	/// <summary>
	/// Index of the current line within the talk array chosen by mode.
	/// </summary>
	private int talkStep;

	private void Awake()
	{
		instance = this;
		dimColor = new Color(0.25f, 0.25f, 0.25f);
		leftHeroNameText = leftHeroName.GetComponentInChildren<TextMeshProUGUI>();
		rightHeroNameText = rightHeroName.GetComponentInChildren<TextMeshProUGUI>();
		// Portrait Image sits two levels below the object that gets toggled and scaled.
		leftPortraitObj = leftPortrait.transform.parent.parent.gameObject;
		rightPortraitObj = rightPortrait.transform.parent.parent.gameObject;
		leftPortraitDefaultPos = leftPortrait.rectTransform.anchoredPosition;
		rightPortraitDefaultPos = rightPortrait.rectTransform.anchoredPosition;
		// Resolves the configured sound name into a clip once, up front.
		startTalkSound = BundleLoader.LoadSound(startTalkSoundName);
	}

	private void OnEnable()
	{
		instance = this;
	}

	/// <summary>
	/// Opens a talk for the given mode, or closes straight away when there is nothing to show.
	/// group must be non-null for the pre-mission check and for ContinueButton. The whoSays arrays
	/// must be at least as long as the matching talk arrays, because lines and speakers are indexed
	/// by the same talkStep.
	/// </summary>
	public void StartTalk(Modes talkMode, MissionGroup group)
	{
		if (missionData == null)
		{
			MyUtils.LogError("no mission data for start talk");
			return;
		}
		missionGroup = group;
		// Called on missionData before its actors and backgrounds sprites are read below.
		missionData.CheckImageLoaded();
		bool canTalk = true;
		//check if mission should show talk - if not close out
		switch (talkMode)
		{
			case Modes.PRE_MISSION:
				if(missionData.talks.Length == 0)
				{
					canTalk = false;
				}
			break;
			case Modes.MISSION_LOST:
			if (missionData.lossTalks.Length == 0)
			{
				canTalk = false;
			}
			break;
			case Modes.MISSION_WON:
			if (missionData.winTalks.Length == 0)
			{
				canTalk = false;
			}
			break;
		}

		if (canTalk == false)
		{
			MyUtils.Log("can talk = false - closing talk");
			// Closing here still sends TALK_COMPLETE, so listeners go on even when no talk was
			// shown.
			CloseTalk();
			return;
		}			

		if (CameraController.instance)
		{
			// Camera input is off while the talk is up; CloseTalk turns it back on, including on
			// the already-shown exit just below.
			CameraController.instance.controlsEnabled = false;
		}


		if (talkMode == Modes.PRE_MISSION)
		{
			// A pre-mission talk that the group has already recorded as shown is not played again.
			if (missionData && missionGroup.IsTalkShown(missionData))
			{
				MyUtils.Log("Talk already shown for mission data = " + missionData + " - closing talk");
				CloseTalk();
				return;
			}
		}

		modalBlock.SetActive(true);
		ModalBlock.instance.Show();

		talkGroup.gameObject.SetActive(true);
		// Puts the talk panel last among its siblings so it draws above them.
		transform.SetAsLastSibling();
		talkGroup.alpha = 0;
		talkGroup.DOFade(1, 0.5f);
		talkStep = 0;
		MissionGroup priorGroup = MissionManager.instance.currentGroup;
		// Skip is offered when the current group already has a complete rank above zero, or when
		// the mission has a RandomMission component or shows the arena.
		if ((priorGroup && priorGroup.completeRank > 0)
			|| (missionData.GetComponent<RandomMission>() != null || missionData.showArena))
		{
			skipButton.SetActive(true);
		}
		else
		{
			skipButton.SetActive(false);
		}
		mode = talkMode;
		SimpleButton okSB = okButton.GetComponent<SimpleButton>();
		okSB.Enable();
		// Portraits and names start hidden; UpdateTalk reveals each side the first time that side
		// speaks.
		leftPortraitObj.SetActive(false);
		rightPortraitObj.SetActive(false);
		leftHeroName.SetActive(false);
		rightHeroName.SetActive(false);
		textBox.gameObject.SetActive(true);
		okButton.gameObject.SetActive(false);

		//mission start - use whoSays for left and right - pre mission has left or right first
		int[] whoSays = null;
		switch (mode)
		{
			case Modes.PRE_MISSION:
				whoSays = missionData.whoSays;
				break;
			case Modes.MISSION_LOST:
				whoSays = missionData.whoSaysLoss;
				break;
			case Modes.MISSION_WON:
				whoSays = missionData.whoSaysWin;
				break;
		}

		leftActorID = -1;
		rightActorID = -1;

		// The first speaker goes left, and the first later speaker with a different ID goes right.
		// Example: whoSays {2, 2, 5, 2} gives left 2 and right 5. If everyone listed is the same
		// actor, right stays -1 and the right portrait is hidden.
		if (whoSays.Length > 0)
		{
			leftActorID = whoSays[0];
			if(whoSays.Length > 1)
			{
				for (int i = 1; i < whoSays.Length; i++)
				{
					if (whoSays[i] != leftActorID)
					{
						rightActorID = whoSays[i];
						break;
					}
				}				
			}
		}

		//display left mission portrait
		if(leftActorID != -1)
		{
			leftPortrait.sprite = missionData.actors[leftActorID];
			leftBackground.sprite = missionData.backgrounds[leftActorID];
			leftClippedForeground.sprite = missionData.actors[leftActorID];
			// forceClip may be shorter than actors; IDs past its end use the masked portrait. When
			// the flag is set, the clipped foreground replaces the mask.
			if (missionData.forceClip.Length > leftActorID && missionData.forceClip[leftActorID])
			{
				leftClippedForeground.gameObject.SetActive(true);
				leftPortraitMask.SetActive(false);
			}
			else
			{
				leftClippedForeground.gameObject.SetActive(false);
				leftPortraitMask.SetActive(true);
			}
			leftHeroNameText.text = missionData.actorNames[leftActorID];
			//set hero portrait offset
			if(missionData.portraitOffsets.Length > leftActorID)
			{
				leftPortrait.rectTransform.anchoredPosition = leftPortraitDefaultPos + missionData.portraitOffsets[leftActorID];
			} else
			{
				leftPortrait.rectTransform.anchoredPosition = leftPortraitDefaultPos;
			}
			// Forces a text mesh update so preferredWidth reflects the new name. The plate is then
			// sized to that width plus 250 and a fixed height of 80.
			leftHeroNameText.ForceMeshUpdate();
			RectTransform nameRT = (RectTransform)leftHeroName.transform;
			Vector2 nameSize = Vector2.zero;
			nameSize.y = 80;
			nameSize.x = leftHeroNameText.preferredWidth + 250;
			nameRT.sizeDelta = nameSize;
		}
		else
		{
			leftPortrait.gameObject.SetActive(false);
		}

		//display right mission portrait
		if (rightActorID != -1)
		{
			rightPortrait.sprite = missionData.actors[rightActorID];
			rightClippedForeground.sprite = missionData.actors[rightActorID];
			rightBackground.sprite = missionData.backgrounds[rightActorID];
			rightHeroNameText.text = missionData.actorNames[rightActorID];
			if (missionData.forceClip.Length > rightActorID && missionData.forceClip[rightActorID])
			{
				rightClippedForeground.gameObject.SetActive(true);
				rightPortraitMask.SetActive(false);
			}
			else
			{
				rightClippedForeground.gameObject.SetActive(false);
				rightPortraitMask.SetActive(true);
			}
			//set hero portrait offset
			if (missionData.portraitOffsets.Length > rightActorID)
			{
				rightPortrait.rectTransform.anchoredPosition = rightPortraitDefaultPos + missionData.portraitOffsets[rightActorID];
			}
			else
			{
				rightPortrait.rectTransform.anchoredPosition = rightPortraitDefaultPos;
			}
			rightHeroNameText.ForceMeshUpdate();
			RectTransform nameRT = (RectTransform)rightHeroName.transform;
			Vector2 nameSize = Vector2.zero;
			nameSize.y = 80;
			nameSize.x = rightHeroNameText.preferredWidth + 250;
			nameRT.sizeDelta = nameSize;
		}
		else
		{
			rightPortrait.gameObject.SetActive(false);
		}

		//load talk based on mode
		UpdateTalk();

		SoundPlayer.instance.Play(startTalkSound, startTalkVoume);
	}


	/// <summary>
	/// Shows line talkStep for the current mode and stages the speaker. A line whose speaker ID
	/// equals leftActorID plays on the left; any other ID, even a third actor, plays on the right
	/// side with its current sprites. The speaker is tinted white and the other visible portrait is
	/// dimmed.
	/// </summary>
	void UpdateTalk()
	{
		bool leftActorTalk = false;
		// Checks talks for pre-mission mode only; StartTalk already closes when win or loss
		// lines are empty.
		if (mode == Modes.PRE_MISSION && missionData.talks.Length == 0)
		{
			MyUtils.LogWarning("no actors in mission - aborting talk");
			CloseTalk();
			return;
		}

		switch (mode)
		{
			case Modes.PRE_MISSION:
				if (missionData.whoSays[talkStep] == leftActorID)
				{
					leftActorTalk = true;
				}
				talkText.text = missionData.talks[talkStep];

				break;
			case Modes.MISSION_WON:
				if (missionData.whoSaysWin[talkStep] == leftActorID)
				{
					leftActorTalk = true;
				}
				talkText.text = missionData.winTalks[talkStep];
				break;
			case Modes.MISSION_LOST:
				if (missionData.whoSaysLoss[talkStep] == leftActorID)
				{
					leftActorTalk = true;
				}
				talkText.text = missionData.lossTalks[talkStep];

				break;
		}

		//dim portrait based on talk
		typewriter.Reset();

		if (leftActorTalk)
		{
			// A side's portrait pops in from zero scale only the first time it speaks.
			if(leftPortraitObj.activeInHierarchy == false)
			{
				leftPortraitObj.SetActive(true);
				leftPortrait.gameObject.SetActive(true);
				leftPortraitObj.transform.localScale = Vector3.zero;
				leftPortraitObj.transform.DOScale(1, portraitAnimTime).SetEase(portraitAnimEase);
			}
			leftPortrait.DOColor(Color.white, 0.5f);
			if (rightPortraitObj.activeInHierarchy)
			{
				rightPortrait.DOColor(dimColor, 0.5f);
			}
			leftHeroName.SetActive(true);
			// DOComplete ends any running scale tween before the check, so a name plate that was
			// shrinking is re-popped from zero and not left part-way.
			leftHeroName.transform.DOComplete();
			if(leftHeroName.transform.localScale != Vector3.one)
			{
				leftHeroName.transform.localScale = Vector3.zero;
				leftHeroName.transform.DOScale(1, 0.35f);
			}
			if (rightHeroName.activeInHierarchy)
			{
				// The other name plate is shrunk to zero scale, not deactivated, so
				// activeInHierarchy stays true for it.
				rightHeroName.transform.DOScale(Vector3.zero, 0.35f);
			}
		}
		else
		{
			if (rightPortraitObj.activeInHierarchy == false)
			{
				rightPortraitObj.SetActive(true);
				rightPortrait.gameObject.SetActive(true);
				rightPortraitObj.transform.localScale = Vector3.zero;
				rightPortraitObj.transform.DOScale(1, portraitAnimTime).SetEase(portraitAnimEase);
			}
			if (leftPortraitObj.activeInHierarchy)
			{
				leftPortrait.DOColor(dimColor, 0.5f);
			}
			rightPortrait.DOColor(Color.white, 0.5f);
			rightHeroName.SetActive(true);
			rightHeroName.transform.DOComplete();
			if (rightHeroName.transform.localScale != Vector3.one)
			{
				rightHeroName.transform.localScale = Vector3.zero;
				rightHeroName.transform.DOScale(1, 0.35f);
			}
			if (leftHeroName.activeInHierarchy)
			{
				leftHeroName.transform.DOScale(Vector3.zero, 0.35f);
			}
		}
		// On the first line the OK button scales in after a one-second delay; later lines leave it
		// in place.
		if (okButton.activeInHierarchy == false)
		{
			okButton.SetActive(true);
			okButton.transform.localScale = Vector3.zero;
			okButton.transform.DOScale(1, 0.5f).SetDelay(1f).SetEase(Ease.InExpo);
		}
		okButton.GetComponent<SimpleButton>().buttonText.text = "Next";
	}

	/// <summary>
	/// Completes the typewriter output and also finishes the OK button's delayed scale-in, so the
	/// button can be used at once.
	/// </summary>
	public void ShowAll()
	{
		typewriter.ShowAll();
		okButton.transform.DOComplete();
	}

	/// <summary>
	/// Advances to the next line. When talkStep reaches the length of the mode's talk array, the
	/// talk fades out over 0.5 s and then closes. Example: with 3 lines, the third press makes
	/// talkStep 3 and ends the talk.
	/// </summary>
	public void ContinueButton()
	{
		talkStep++;
		bool textComplete = true;
		switch (mode)
		{
			case Modes.MISSION_LOST:
				if (talkStep < missionData.lossTalks.Length)
				{
					textComplete = false;
				}
				break;
			case Modes.MISSION_WON:
				if (talkStep < missionData.winTalks.Length)
				{
					textComplete = false;
				}
				break;
			case Modes.PRE_MISSION:
				if (talkStep < missionData.talks.Length)
				{
					textComplete = false;
				} else
				{
					// Set on MissionManager only when a pre-mission talk runs to its end.
					MissionManager.instance.talkCompleted = true;
				}
				break;
		}

		if (textComplete)
		{
			SimpleButton okSB = okButton.GetComponent<SimpleButton>();
			// OK is disabled first so presses during the fade cannot advance talkStep again.
			okSB.Disable();
			talkGroup.DOFade(0, 0.5f).OnComplete(CloseTalk);
			if (mode == Modes.PRE_MISSION)
			{
				// Recorded as shown so that StartTalk will not replay this pre-mission talk.
				missionGroup.SetTalkShown(missionData, true);
			}
			if (mode == Modes.MISSION_WON)
			{
				mode = Modes.PRE_MISSION;
			}
		}
		else
		{
			UpdateTalk();
		}
	}

	/// <summary>
	/// Shared exit for every path. Hiding ModalBlock is skipped when it is missing or already
	/// inactive.
	/// </summary>
	public void CloseTalk()
	{
		if (CameraController.instance)
		{
			CameraController.instance.controlsEnabled = true;
		}
		if (ModalBlock.instance && ModalBlock.instance.gameObject.activeInHierarchy)
		{
			ModalBlock.instance.Hide();
		}
		notifyFSM.SendRemoteFsmEvent("TALK_COMPLETE");
		gameObject.SetActive(false);
	}

	/// <summary>
	/// A skipped pre-mission talk counts as shown, just like one that was finished.
	/// </summary>
	public void SkipTalk()
	{
		if (mode == Modes.PRE_MISSION)
		{
			missionGroup.SetTalkShown(missionData, true);
		}
		CloseTalk();
	}
}
