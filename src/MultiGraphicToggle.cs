/*
 * A toggle that colors four graphics from four palette colors by state. At rest, an on toggle
 * shows a filled background with light text and an off one shows a light background with dark
 * text. Hover and press always show the filled look. label, background and trim must be assigned,
 * while icon is optional.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiGraphicToggle : Toggle
{
	[SerializeField] private Graphic label;
	[SerializeField] private Graphic icon;
	[SerializeField] private Graphic background;
	[SerializeField] private Graphic trim;

	[SerializeField] private Color light;
	[SerializeField] private Color dark;
	[SerializeField] private Color color;
	[SerializeField] private Color mid;

	protected override void Awake()
	{
		base.Awake();
		this.onValueChanged.AddListener(CheckState);
	}

	protected override void DoStateTransition(SelectionState state, bool instant)
	{
		if (gameObject.activeInHierarchy)
		{
			switch (state)
			{
				case SelectionState.Normal:
					label.color = isOn ? light : dark;
					if (icon)
					{
						icon.color = isOn ? light : dark;
					}
					background.color = isOn ? color : light;
					trim.color = color;
					break;
				case SelectionState.Highlighted:
					label.color = light;
					if (icon)
					{
						icon.color = light;
					}
					background.color = color;
					trim.color = color;
					break;
				case SelectionState.Pressed:
					label.color = light;
					if (icon)
					{
						icon.color = light;
					}
					background.color = color;
					trim.color = color;
					break;
				case SelectionState.Disabled:
					label.color = dark;
					if (icon)
					{
						icon.color = dark;
					}
					background.color = light;
					trim.color = mid;
					break;
			}
		}
	}
	/// <summary>
	/// Disabling and re-enabling reapplies the state transition, so the colors match the new isOn
	/// value.
	/// </summary>
	private void CheckState(bool val)
	{
		enabled = false;
		enabled = true;
	}
}
