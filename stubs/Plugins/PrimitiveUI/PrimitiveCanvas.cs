// Stand-in for the PrimitiveUI plug-in's canvas: keeps the lines and ellipses it is asked to draw, in canvas coordinates (0..1).
using System.Collections.Generic;
using UnityEngine;

namespace PrimitiveUI
{
	public enum StrokeScaleMode { Absolute, Relative }

	public class StrokeStyle
	{
		public Color color;
		public float thickness;
		public StrokeScaleMode scaleMode;

		public StrokeStyle(Color color, float thickness, StrokeScaleMode scaleMode)
		{
			this.color = color;
			this.thickness = thickness;
			this.scaleMode = scaleMode;
		}
	}

	public enum ShapeKind { Line, Ellipse }

	/// <summary>A drawn shape: a line from a to b, or an ellipse centred on a with radii b.</summary>
	public class Shape
	{
		public ShapeKind kind;
		public Vector2 a;
		public Vector2 b;
		public Color color;
		public StrokeStyle stroke;
	}

	public class PrimitiveCanvas : MonoBehaviour
	{
		public readonly List<Shape> shapes = new List<Shape>();

		public RectTransform rectTransform
		{
			get { return (RectTransform)transform; }
		}

		public void Clear()
		{
			shapes.Clear();
		}

		public void DrawLine(Vector2 from, Vector2 to, StrokeStyle style)
		{
			shapes.Add(new Shape { kind = ShapeKind.Line, a = from, b = to, color = style.color, stroke = style });
		}

		public void DrawEllipse(Vector2 center, Vector2 radii, Color color)
		{
			shapes.Add(new Shape { kind = ShapeKind.Ellipse, a = center, b = radii, color = color });
		}
	}
}
