/*
 * Blocks input while any named wait is open and can show a loading overlay. Static calls count
 * waits per name, and while any wait is counted the canvas group is not interactable. The overlay
 * object shows only while a wait added with a screen remains. The single instance, set in Awake,
 * cycles tip images on a fixed period and steps through loading messages at jittered intervals,
 * easing a fill bar toward each message's amount.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WaitScreen : MonoBehaviour
{
	private static WaitScreen instance;
	[SerializeField] private CanvasGroup group;
	[SerializeField] private GameObject waitObject;
	[SerializeField] private Text amountText;
	[SerializeField] private Text loadText;
	[SerializeField] private Image tipsImage;
	[SerializeField] private Sprite[] tipSprites;
	[SerializeField] private float tipTime;
	[SerializeField] private float messageTime;
	[SerializeField] private float messageDeviation;
	private float nextTip;
	private float nextMessage;

	[SerializeField] private Image loadImage;
	private float barTarget;
	private float _bar;

	/// <summary>
	/// messages, amounts and loadAmounts are read with one shared index, so all three must stay the
	/// same length.
	/// </summary>
	private string[] messages = new string[]
	{
		"Loading: Retrieving Data From Database...",
		"Loading: Sorting Words Into Sentences...",
		"Loading: Correcting Grammar...",
		"Loading: Retrieving User Data...",
		"Loading: Refreshing Dashboard...",
		"Loading: Preparing Lessons...",
		"Loading...",
	};
	private string[] amounts = new string[]
	{
		"10%",
		"40%",
		"70%",
		"75%",
		"85%",
		"90%",
		"99%"
	};

	private float[] loadAmounts = new float[]
	{
		0.1f,
		0.4f,
		0.7f,
		0.75f,
		0.85f,
		0.9f,
		0.99f
	};
	private int _c;
	private int _m;

	private int currentTip
	{
		get { return _c; }
		set
		{
			// Wraps around, so tipSprites needs at least one entry; with three sprites, tip 3
			// shows sprite 0.
			_c = value % tipSprites.Length;
			tipsImage.sprite = tipSprites[_c];
		}
	}

	private int currentMessage
	{
		get { return _m; }
		set
		{
			_m = value % messages.Length;
			loadText.text = messages[_m];
			amountText.text = amounts[_m];
			barTarget = loadAmounts[_m];
		}
	}

	private float barAmount
	{
		get { return _bar; }
		set
		{
			_bar = value;
			loadImage.fillAmount = _bar;
			// Truncated, so 0.999 shows as 99%; this replaces the amount text that currentMessage
			// set.
			int perc = (int) (value * 100);
			amountText.text = perc + "%";
		}
	}

	/// <summary>
	/// Static but works through the instance, so it runs only after Awake has set it. With
	/// messageTime 2 and deviation 0.5, the next message falls 1.5 to 2.5 s away.
	/// </summary>
	public static void Refesh()
	{
		instance.barAmount = 0;
		instance.currentTip = 0;
		instance.currentMessage = 0;
		instance.nextTip = Time.time + instance.tipTime;
		instance.nextMessage = Time.time + instance.messageTime + (Random.Range(-instance.messageDeviation, instance.messageDeviation));
	}

	void Awake()
	{
		instance = this;
		Refesh();
	}

	void Update()
	{
		if (Time.time > nextTip)
		{
			nextTip = Time.time + tipTime;
			currentTip++;
		}

		if (Time.time > nextMessage)
		{
			// The last message stays up, because its timer is not renewed.
			if (currentMessage < messages.Length - 1)
			{
				// Not last message
				nextMessage = Time.time + messageTime + (Random.Range(-messageDeviation, messageDeviation));
				currentMessage++;
			}
		}

		if (barAmount != barTarget)
		{
			// Each frame covers deltaTime of the remaining gap, about 1/60 of it at 60 fps.
			barAmount = Mathf.Lerp(barAmount, barTarget, Time.deltaTime);
		}
	}

	private static Dictionary<string, int> waitings = new Dictionary<string, int>();
	private static List<string> screens = new List<string>();

	public static void AddWait(string name)
	{
		// Repeat waits on one name are counted; each one triggers Wait(true), so a screen added to
		// a plain wait shows.
		if (waitings.ContainsKey(name))
		{
			waitings[name] = waitings[name] + 1;
		}
		else
		{
			waitings.Add(name, 1);
		}
		Wait(true);
	}

	public static void AddWaitWithScreen(string name)
	{
		screens.Add(name);
		AddWait(name);
	}


	public static void RemoveWait(string name)
	{
		if (waitings.ContainsKey(name))
		{
			waitings[name] = waitings[name] - 1;
			if (waitings[name] == 0)
			{
				waitings.Remove(name);
				// Removes every list entry of the name.
				if (screens.Contains(name))
				{
					screens.RemoveAll(s => s == name);
				}

				if (waitings.Count == 0)
				{
					Wait(false);
				}
			}
		}
	}

	/// <summary>
	/// Drops every counted wait and screen at once, whatever the counts, and unblocks input.
	/// </summary>
	public static void Clear()
	{
		waitings.Clear();
		screens.Clear();
		Wait(false);
	}

	private static void Wait(bool wait)
	{
		instance.group.interactable = !wait;
		instance.waitObject.SetActive(screens.Count > 0);
	}
}
