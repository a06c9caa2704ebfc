/*
 * Shows one random question with three answers from parallel arrays. Picking an answer whose index
 * (0, 1 or 2) differs from correctAnswers flags the player through BotDetector, and the panel
 * hides either way.
 */
using System;
using TMPro;
using UnityEngine;

public class BotTest : MonoBehaviour
{
	public TextMeshProUGUI questionText;
	public TextMeshProUGUI answer1Text;
	public TextMeshProUGUI answer2Text;
	public TextMeshProUGUI answer3Text;
	public string[] questions;
	public string[] answers1;
	public string[] answers2;
	public string[] answers3;
	public int[] correctAnswers;
	private int whichQuestion;

	private void Start()
	{
		// All five arrays must have the same length, since one random index reads each of them.
		this.whichQuestion = UnityEngine.Random.Range(0, this.questions.Length);
		this.questionText.text = this.questions[this.whichQuestion];
		this.answer1Text.text = this.answers1[this.whichQuestion];
		this.answer2Text.text = this.answers2[this.whichQuestion];
		this.answer3Text.text = this.answers3[this.whichQuestion];
	}

	public void Answer1()
	{
		if (this.correctAnswers[this.whichQuestion] != 0)
		{
			BotDetector.instance.FlagAsBot();
		}
		base.gameObject.SetActive(false);
	}

	public void Answer2()
	{
		if (this.correctAnswers[this.whichQuestion] != 1)
		{
			BotDetector.instance.FlagAsBot();
		}
		base.gameObject.SetActive(false);
	}

	public void Answer3()
	{
		if (this.correctAnswers[this.whichQuestion] != 2)
		{
			BotDetector.instance.FlagAsBot();
		}
		base.gameObject.SetActive(false);
	}
}
