/*
 * Slides a panel in and out by animating its anchors, and swaps a label between open and closed
 * text. Open and Toggle set only the flag and the label. Update then moves state toward the target
 * at time units per second, while ForceOpen jumps there at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class DropDown : MonoBehaviour
{
	[SerializeField]
	private RectTransform targetRect;
	[SerializeField]
	private float time;

	[SerializeField]
	private Text text;

	[SerializeField]
	private string openText;
	[SerializeField]
	private string closedText;

	/// <summary>
	/// At 0 the anchors span y 1 to 2, one parent height above the parent; at 1 they span y 0 to 1
	/// and fill it. Values outside 0 to 1 are clamped.
	/// </summary>
	private float state
	{
		get { return _s; }
		set
		{
			_s = Mathf.Clamp01(value);
			targetRect.anchorMin = new Vector2(0, 1f - _s);
			targetRect.anchorMax = new Vector2(1, 2f - _s);
		}
	}
	private float _s;

	private float target
	{
		get { return open ? 1f : 0f; }
	}
	private bool open;

	public void ForceOpen(bool open)
	{
		this.open = open;
		state = target;
		text.text = open ? openText : closedText;
	}

	public void Open(bool open)
	{
		this.open = open;
		text.text = open ? openText : closedText;
	}

	public void Toggle()
	{
		open = !open;
		text.text = open ? openText : closedText;
	}

	public void Update()
	{
		if (state != target)
		{
			float move = time * Time.deltaTime;

			if (target > state)
			{
				state = Mathf.Min(state + move, target);
			}
			else
			{
				state = Mathf.Max(state - move, target);
			}
		}
	}
}
