/*
 * A toggle that paints two groups of graphics in swapped colors. When it is on, group A takes
 * colorA and group B takes colorB; when it is off, the pair is reversed. Hover and press show the
 * reverse of the resting look, and the disabled state uses its own fixed pair whatever isOn is.
 */
using UnityEngine;
using UnityEngine.UI;

public class InvertGraphicToggle : Toggle
{
	[SerializeField] private Graphic[] graphicsA;
	[SerializeField] private Graphic[] graphicsB;

	[SerializeField] private Color colorA;
	[SerializeField] private Color colorB;
	[SerializeField] private Color disabledA;
	[SerializeField] private Color disabledB;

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
					for (int a = 0; a < graphicsA.Length; a++)
					{
						graphicsA[a].color = isOn ? colorA : colorB;
					}
					for (int a = 0; a < graphicsB.Length; a++)
					{
						graphicsB[a].color = isOn ? colorB : colorA;
					}
					break;
				case SelectionState.Highlighted:
					for (int a = 0; a < graphicsA.Length; a++)
					{
						graphicsA[a].color = isOn ? colorB : colorA;
					}
					for (int a = 0; a < graphicsB.Length; a++)
					{
						graphicsB[a].color = isOn ? colorA : colorB;
					}
					break;
				case SelectionState.Pressed:
					for (int a = 0; a < graphicsA.Length; a++)
					{
						graphicsA[a].color = isOn ? colorB : colorA;
					}
					for (int a = 0; a < graphicsB.Length; a++)
					{
						graphicsB[a].color = isOn ? colorA : colorB;
					}
					break;
				case SelectionState.Disabled:
					for (int a = 0; a < graphicsA.Length; a++)
					{
						graphicsA[a].color = disabledA;
					}
					for (int a = 0; a < graphicsB.Length; a++)
					{
						graphicsB[a].color = disabledB;
					}
					break;
			}
		}
	}

	/// <summary>
	/// Turning the component off and on again makes the Selectable re-run its state transition, so
	/// the colors follow the new isOn value right after each change.
	/// </summary>
	private void CheckState(bool val)
	{
		enabled = false;
		enabled = true;
	}
}
