/*
 * Builds cumulative XP thresholds in Awake and converts between XP totals and levels through a
 * static instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class XPTable : MonoBehaviour {

	public static XPTable instance;
	public List<int> xpValues;
	public int numLevels;
	public float baseXP;
	public float baseAdd;
	private float nextAdd;

	public float powerCurve;
	public int maxLevel = 19;


	void Awake() {
		instance = this;

		xpValues = new List<int>();
		int baseValue = 0;
		nextAdd = 0f;

		// Makes numLevels - 1 thresholds, e.g. baseXP 100, baseAdd 10, powerCurve 1 gives 100,
		// 210, 330.
		for (int i = 1; i < numLevels; i++) {
			baseValue += (int)(baseXP + nextAdd);
			nextAdd += baseAdd;
			baseXP = Mathf.Pow(baseXP, powerCurve);

			xpValues.Add(baseValue);
		}
	}

	public int GetLevel(int xp) {
		int index = 0;
		do
		{
			// Level is thresholds reached plus one, e.g. thresholds 100, 210 and 150 XP give level
			// 2.
			if (index < xpValues.Count && xpValues[index] <= xp) {
				index++;
			} else {
				return index+1;
			}
		} while (index < numLevels);
		return 1;
	}

	public int GetXP(int level) {
		if (level > 2) {
			int index = 0;

			// Level n reads threshold n - 2, clamped to the last entry.
			if (level - 2 <= xpValues.Count-1) {
				index = level - 2;
			} else {
				index = xpValues.Count - 1;
			}

			if (index < 0) {
				index = 0;
			}
			if (index > xpValues.Count - 1) {
				index = xpValues.Count - 1;
			}

			return xpValues[index];
		} else {
			return xpValues[0];
		}
	}


	public bool LevelChanged(int oldXP, int newXP) {

		int oldLevel = GetLevel(oldXP);
		int newLevel = GetLevel(newXP);

		if (oldLevel >= maxLevel) {
			return false;
		}
		if (oldLevel != newLevel) {
			return true;
		}
		return false;
	}

}
