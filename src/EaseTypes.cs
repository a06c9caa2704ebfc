/*
 * Maps the project's own enum of ease names to DOTween's Ease values through a switch. Fields can
 * store the enum and convert it when a tween is built. Each of the 31 enum members has a case that
 * returns the Ease with the matching name.
 */
using UnityEngine;
using DG.Tweening;

public class EaseTypes : MonoBehaviour {

	/// <summary>
	/// Unity serializes enum fields as integers, so inserting or reordering members here changes
	/// the meaning of values already saved in scenes and prefabs.
	/// </summary>
	public enum types{
		IN_BACK,
		IN_CIRC,
		IN_BOUNCE,
		IN_CUBIC,
		IN_ELASTIC,
		IN_EXPO,
		IN_OUT_BACK,
		IN_OUT_BOUNCE,
		IN_OUT_CIRC,
		IN_OUT_CUBIC,
		IN_OUT_ELASTIC,
		IN_OUT_EXPO,
		IN_OUT_QUAD,
		IN_OUT_QUART,
		IN_OUT_QUINT,
		IN_OUT_SINE,
		IN_QUAD,
		IN_QUART,
		IN_QUINT,
		IN_SINE,
		LINEAR,
		OUT_BACK,
		OUT_BOUNCE,
		OUT_CIRC,
		OUT_CUBIC,
		OUT_ELASTIC,
		OUT_EXPO,
		OUT_QUAD,
		OUT_QUART,
		OUT_QUINT,
		OUT_SINE
	}

	/// <summary>
	/// A value outside the enum, such as an integer cast to types, matches no case and falls
	/// through to the code after the switch.
	/// </summary>
	public static Ease Get(types type){

		switch(type){
			
		case types.IN_BACK:
			
			return DG.Tweening.Ease.InBack;
			
		case types.IN_CIRC:
			
			return DG.Tweening.Ease.InCirc;

		case types.IN_BOUNCE:
			
			return DG.Tweening.Ease.InBounce;

		case types.IN_CUBIC:

			return DG.Tweening.Ease.InCubic;

		case types.IN_ELASTIC:
			
			return DG.Tweening.Ease.InElastic;

		case types.IN_EXPO:
			
			return DG.Tweening.Ease.InExpo;

		case types.IN_OUT_BACK:
			
			return DG.Tweening.Ease.InOutBack;

		case types.IN_OUT_BOUNCE:
			
			return DG.Tweening.Ease.InOutBounce;

		case types.IN_OUT_CIRC:

			return DG.Tweening.Ease.InOutCirc;

		case types.IN_OUT_CUBIC:

			return DG.Tweening.Ease.InOutCubic;

		case types.IN_OUT_ELASTIC:
			
			return DG.Tweening.Ease.InOutElastic;

		case types.IN_OUT_EXPO:
			
			return DG.Tweening.Ease.InOutExpo;

		case types.IN_OUT_QUAD:

			return DG.Tweening.Ease.InOutQuad;

		case types.IN_OUT_QUART:

			return DG.Tweening.Ease.InOutQuart;

		case types.IN_OUT_QUINT:

			return DG.Tweening.Ease.InOutQuint;

		case types.IN_OUT_SINE:

			return DG.Tweening.Ease.InOutSine;

		case types.IN_QUAD:

			return DG.Tweening.Ease.InQuad;

		case types.IN_QUART:

			return DG.Tweening.Ease.InQuart;

		case types.IN_QUINT:

			return DG.Tweening.Ease.InQuint;

		case types.IN_SINE:

			return DG.Tweening.Ease.InSine;

		case types.LINEAR:

			return DG.Tweening.Ease.Linear;

		case types.OUT_BACK:

			return DG.Tweening.Ease.OutBack;

		case types.OUT_BOUNCE:

			return DG.Tweening.Ease.OutBounce;

		case types.OUT_CIRC:

			return DG.Tweening.Ease.OutCirc;

		case types.OUT_CUBIC:

			return DG.Tweening.Ease.OutCubic;

		case types.OUT_ELASTIC:

			return DG.Tweening.Ease.OutElastic;

		case types.OUT_EXPO:

			return DG.Tweening.Ease.OutExpo;

		case types.OUT_QUAD:

			return DG.Tweening.Ease.OutQuad;

		// These two cases are in a different order from the enum, but each still returns the Ease
		// with its own name.
		case types.OUT_QUINT:

			return DG.Tweening.Ease.OutQuint;

		case types.OUT_QUART:

			return DG.Tweening.Ease.OutQuart;

		case types.OUT_SINE:

			return DG.Tweening.Ease.OutSine;
			
		}


		// Logs an error and returns OutQuad instead of throwing, so callers still get an Ease.
		MyUtils.LogError("unkown ease type encountered", false);
		return DG.Tweening.Ease.OutQuad;

	}

}
