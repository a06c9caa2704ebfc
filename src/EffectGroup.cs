using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EffectGroup : MonoBehaviour {

	public enum types {CARD, WORLD, RAY, HERO};

	#if USE_LOGS
	public static List<EffectGroup> allEffects;
	#endif

	public bool poolable;
	public types type;
	public bool attachToCenterAnchor;
	public bool playOnStart;
	public bool destroyAfterTime = true;
	public bool invertable = true;
	public float combatWaitTime;
	public float destroyTime;

	public PlayParticles[] particles;
	public Effect[] effects;
	public Effect_Rotate[] rotateEffects;
	public bool inverted;

	private float startTime;

	void Awake() {
		if (particles == null) {
			particles = GetComponentsInChildren<PlayParticles> ();
		}
		if (effects == null) {
			effects = GetComponentsInChildren<Effect> ();
		}

		#if USE_LOGS
		if (allEffects == null) {
			allEffects = new List<EffectGroup> ();
		}
		allEffects.Add (this);
		#endif
	}

	// Use this for initialization
	void Start () {
		if (inverted && invertable) {
			transform.Rotate (new Vector3 (0f, 0f, 180f));
			for (int i = 0; i < rotateEffects.Length; i++) {
				Vector3 temp = rotateEffects [i].transform.rotation.eulerAngles;
				temp.y = -temp.y;
				temp.z = -temp.z;
				rotateEffects [i].transform.rotation = Quaternion.Euler (temp);
				rotateEffects [i].endRotation.y = -rotateEffects [i].endRotation.y;
				rotateEffects [i].endRotation.z = -rotateEffects [i].endRotation.z;
				rotateEffects [i].TriggerEffect ();
			}
		}
		if (playOnStart) {
			Play ();
		}
		startTime = Time.time;
	}

	public void Play() {
		foreach (PlayParticles particle in particles) {
			particle.Play ();
		}
		foreach (Effect effect in effects) {
			if (invertable) {
				effect.inverted = inverted;
			}
			effect.TriggerEffect ();
		}

		if (destroyAfterTime) {
			Destroy (gameObject, destroyTime);
		}
	}

	IEnumerator PoolEffect() {
		yield return new WaitForSeconds(destroyTime);
		EffectPooler.instance.Recycle (this);
	}

	void OnDestroy() {
#if USE_LOGS
		if (allEffects != null) {
			allEffects.Remove (this);
		}
#endif
	}

	public static void DestroyAll() {
		#if USE_LOGS
		if (allEffects != null) {
			for (int i = 0; i < allEffects.Count; i++) {
				Destroy (allEffects [i].gameObject);
			}
		}
		allEffects = new List<EffectGroup> ();
		#endif
	}

	public bool isFinished() {
		if (Time.time > startTime + combatWaitTime) {
			return true;
		}
		return false;
	}
}
