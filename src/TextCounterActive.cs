/*
 * Animates a TMP label toward a new number whenever value is set, and pulses the label's scale up
 * while it counts. Each step adds a fixed share of the gap. After animateTime seconds the label
 * snaps to the target and scales back to 1. Setting value stops the running count and starts a new
 * one from the number currently shown.
 */
using UnityEngine;
using TMPro;
using System.Collections;
using DG.Tweening;

public class TextCounterActive : MonoBehaviour {

	private float m_value;
	public float scaleTime;
	public float value
	{
		get
		{
			// Returns the number currently shown, which can lag behind the last value assigned.
			return m_value;
		}
		set
		{
			m_endValue = value;
			StopAllCoroutines();
			StartAnim();
		}
	}

	// Connected text component
	private TextMeshProUGUI text;

	private float m_endValue;
	public float animateTime = 3f;
	public float animateFrequency = 0.1f;
	private float m_increment;
	private int numIterations;
	private float startTime;
	public float scaleUp = 1.2f;

	private void Awake()
	{
		text = GetComponent<TextMeshProUGUI>();
	}

	// Use this for initialization
	void Start()
	{
		// Runs one tick with a zero step. SetStartingValue is the way to seed the shown number.
		StartCoroutine(Animate(0));
	}

	void StartAnim()
	{
		transform.DOComplete();
		// Step per tick is gap / animateTime × animateFrequency. Example: 0 to 100 over 3 s every
		// 0.1 s gives about 3.33 per tick, roughly 30 ticks.
		m_increment = (m_endValue - m_value) / animateTime * animateFrequency;
		text.text = m_value.ToString();
		StartCoroutine(Animate(animateFrequency));
		startTime = Time.time;
		transform.DOScale(scaleUp, scaleTime);
	}

	IEnumerator Animate(float delay)
	{
		yield return new WaitForSeconds(delay);
		m_value += m_increment;
		// The end is decided by elapsed time, not by reaching the target. Whatever the last step
		// gave is replaced by the exact end value.
		if (Time.time > (startTime + animateTime))
		{
			m_value = m_endValue;
			text.text = ((int)m_value).ToString();
			transform.DOComplete();
			transform.DOScale(1f, scaleTime);
		} else
		{
			text.text = ((int)m_value).ToString();
			StartCoroutine(Animate(animateFrequency));
		}
	}

	/// <summary>
	/// Sets the shown and target values together without animating. The text is only updated if
	/// Awake has already run.
	/// </summary>
	public void SetStartingValue(int amount)
	{
		m_value = m_endValue = amount;
		if(text)
		{
			text.text = m_value.ToString();
		}
	}
}
