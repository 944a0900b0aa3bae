/*
 * A button that colors its target graphic from its own ColorBlock and each extra graphic from that
 * entry's ColorBlock, picking the color for the current selection state. Colors are set directly,
 * with no fade, and the instant flag is not used.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MultiGraphicButton : Button
{
	[System.Serializable]
	public class GraphicColor
	{
		public Graphic graphic;
		public ColorBlock colorBlock;
	}

	[SerializeField] private List<GraphicColor> secondaryColors = new List<GraphicColor>();

	protected override void DoStateTransition(SelectionState state, bool instant)
	{
		if (gameObject.activeInHierarchy)
		{
			Color col;
			switch (state)
			{
				case SelectionState.Normal:
					col = colors.normalColor;
					break;
				case SelectionState.Highlighted:
					col = colors.highlightedColor;
					break;
				case SelectionState.Pressed:
					col = colors.pressedColor;
					break;
				case SelectionState.Disabled:
					col = colors.disabledColor;
					break;
				// Any state other than these four gets black, here and for each extra graphic.
				default:
					col = Color.black;
					break;
			}

			if (targetGraphic != null)
				targetGraphic.color = col;

			foreach (GraphicColor gc in secondaryColors)
			{
				switch (state)
				{
					case SelectionState.Normal:
						col = gc.colorBlock.normalColor;
						break;
					case SelectionState.Highlighted:
						col = gc.colorBlock.highlightedColor;
						break;
					case SelectionState.Pressed:
						col = gc.colorBlock.pressedColor;
						break;
					case SelectionState.Disabled:
						col = gc.colorBlock.disabledColor;
						break;
					default:
						col = Color.black;
						break;
				}

				// An entry without a graphic is skipped.
				if (gc.graphic != null)
					gc.graphic.color = col;
			}
		}
	}
}
