/*
 * Drives one mission marker on the map: it finds its live mission group, decides whether it is
 * locked, and shows matching icons, stars, progress text and disk colour. Setup links pin and
 * group and draws the pin, and CheckPrecursor later recomputes the lock from the precursor pins'
 * groups and redraws. UpdatePin sets the visuals from the completed, locked and selected state,
 * and Select and UnSelect switch only the disk colour and particles. A line to one precursor pin
 * can be created and then follows both pins each frame.
 */
using UnityEngine;

public class MissionPin : MonoBehaviour
{
	public MissionGroup missionGroupPrefab;
	public MissionGroup missionGroup;

	public types type;
	public enum types
	{
		NORMAL,
		COLISEUM,
		ENDLESS
	}

	public bool prototype = false;
	public GameObject targetLocked;
	public GameObject targetOk;
	public GameObject completeIndicator;
	public GameObject lockIcon;
	public RotateOverTime rotator;
	public GameObject selectedParticles;
	public MissionPin[] precursors;
	public BoxCollider boxCollider;
	public SpriteRenderer backgroundDisk;
	public string selectSoundName;
	AudioClip selectSound;
	public float selectVolume = 0.5f;
	public GameObject[] stars;
	public TMPro.TextMeshPro progressText;
	public LineRenderer mapLinePrefab;
	LineRenderer mapLine;
	Transform mapLineTarget;
	MissionGroup precursorGroup;
	public Transform shipLocation;
	Color defaultDiscColor;

	public bool selected = false;

	public bool locked = true;

	/// <summary>
	/// Resolves the live group by the prefab's group name and links it back to this pin; if no
	/// group is found, nothing is cached and the pin is left as it is.
	/// </summary>
	public void Setup ()
	{
		missionGroup = MissionManager.instance.GetGroup (missionGroupPrefab.groupName);
		if (missionGroup) {
			missionGroup.missionPin = this;
			boxCollider = GetComponent<BoxCollider> ();
			// Cached so that Select can restore the authored colour after UpdatePin paints the
			// disk grey or green.
			defaultDiscColor = backgroundDisk.color;
			UpdatePin ();
		}
	}

	public bool CanSelect ()
	{
		if (locked)
			return false;

		return true;
	}

	public void Update ()
	{
		// Re-set every frame so the line follows both pins if either moves; uses the pin the
		// line was built for.
		if (mapLine) {
			mapLine.SetPosition (0, transform.position);
			mapLine.SetPosition (1, mapLineTarget.position);
		}
	}

	/// <summary>
	/// With precursors null the pin unlocks; otherwise it unlocks when at least one precursor group
	/// is completed.
	/// </summary>
	public void CheckPrecursor ()
	{
		bool condition = true;

		if (precursors != null) {
			condition = false;
			for (int i = 0; i < precursors.Length; i++) {

				precursorGroup = MissionManager.instance.GetGroup (precursors [i].missionGroupPrefab.groupName);
				if (precursorGroup) {
					// Only one line is ever built, toward the first precursor whose group already
					// has a pin.
					if (mapLine == null && MissionSceneManager.instance.showMapLines && precursorGroup && precursorGroup.missionPin) {
						mapLine = Instantiate (mapLinePrefab);
						mapLine.transform.SetParent (transform);
						mapLineTarget = precursorGroup.missionPin.transform;

						mapLine.SetPosition (0, transform.position);
						mapLine.SetPosition (1, precursorGroup.missionPin.transform.position);
					}

					if (precursorGroup.completed)
						condition = true;
				}
			}
		}

		// A prototype pin stays locked even when its precursors are done.
		if (condition && !prototype)
			locked = false;
		else
			locked = true;
		
		UpdatePin ();
	}

	public void UpdatePin ()
	{
		if (missionGroup == null) {
			MyUtils.LogWarning ("No mission group assigned to pin " + this.name);
			return;
		}

		backgroundDisk.color = Color.grey;

		// A completed group marked doNotAdvance falls through to the locked or open display
		// instead.
		if (missionGroup.completed && !missionGroup.doNotAdvance) {
			completeIndicator.SetActive (true);
			targetOk.SetActive (true);
			targetLocked.SetActive (false);
			lockIcon.SetActive (false);
			rotator.gameObject.SetActive (true);
			boxCollider.enabled = true;
			if (missionGroup.currentMissionIndex == 0) {
				progressText.gameObject.SetActive (false);
			} else {
				progressText.gameObject.SetActive (true);
				// For example, index 2 in a group of 5 missions shows "2/5".
				progressText.text = missionGroup.currentMissionIndex + "/" + missionGroup.missions.Length;
			}
			// Completion overrides any lock set by CheckPrecursor.
			locked = false;
			int completeRank = missionGroup.completeRank;
			for (int i = 0; i < stars.Length; i++)
				stars [i].SetActive (false);
			// Lights the first completeRank stars, so a rank of 2 shows two of them.
			for (int i = 0; i < completeRank; i++)
				stars [i].SetActive (true);
			backgroundDisk.color = Color.green;
			SetNewText (false);
		} else if (locked) {
			targetLocked.SetActive (false);
			targetOk.SetActive (false);
			lockIcon.SetActive (true);
			completeIndicator.SetActive (false);
			boxCollider.enabled = false;
			progressText.gameObject.SetActive (false);
		} else {
			targetLocked.SetActive (false);
			targetOk.SetActive (true);
			completeIndicator.SetActive (false);
			lockIcon.SetActive (false);
			rotator.gameObject.SetActive (true);
			boxCollider.enabled = true;
			progressText.gameObject.SetActive (true);
			SetNewText ();
		}
		
		selectedParticles.SetActive (false);

		// Re-selecting restores the default disk colour and particles, which the lines above
		// overwrote.
		if (selected)
			Select ();
	}

	/// <summary>
	/// With isNew false, normal pins keep the progress text set by the caller.
	/// </summary>
	void SetNewText (bool isNew = true)
	{
		switch (type) {
		case types.COLISEUM:
			// Coliseum order: a gold total of 0 shows "New!", a run in progress shows wins out of
			// 20, and otherwise the time remaining is shown.
			if (Player.instance.goldFromArena == 0) {
				progressText.text = "New!";
			} else if (Player.instance.coliseumInProgress) {
				progressText.text = Player.instance.coliseumWins + " / 20";
			} else {
				progressText.text = ColiseumManager.instance.GetTimeRemainingString ();
			}
			break;
		case types.ENDLESS:
			progressText.text = string.Empty;
			break;
		default:
			if (isNew) {
				if (missionGroup.currentMissionIndex == 0) {
					progressText.text = "New!";
				} else {
					progressText.text = missionGroup.currentMissionIndex + "/" + missionGroup.missions.Length;
				}
			}
			break;
		}
	}

	public void Select ()
	{
		selected = true;
		backgroundDisk.color = defaultDiscColor;
		if (!selectedParticles.activeInHierarchy)
			selectedParticles.SetActive (true);
	}

	public void PlaySelectSound()
	{
		// The clip is loaded once by name on first use and reused after that.
		if (selectSound == null && selectSoundName != string.Empty)
			selectSound = BundleLoader.LoadSound (selectSoundName);
		
		if (selectSound)
			SoundPlayer.instance.Play (selectSound, selectVolume);

	}

	public void UnSelect ()
	{
		selected = false;
		// Completed groups turn green again, and everything else turns grey.
		if (missionGroup && missionGroup.completed) {
			backgroundDisk.color = Color.green;
		} else {
			backgroundDisk.color = Color.grey;
		}
		selectedParticles.SetActive (false);
	}
}
