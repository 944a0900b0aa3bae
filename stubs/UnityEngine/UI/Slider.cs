// Stand-in for Unity's UnityEngine.UI.Slider and Scrollbar (engine not available here).
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Slider : Selectable
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float> { }

		[SerializeField] private float m_MinValue;
		[SerializeField] private float m_MaxValue = 1f;
		[SerializeField] private bool m_WholeNumbers;
		[SerializeField] private float m_Value;
		[SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

		public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
		public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value); } }
		public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value); } }
		public bool wholeNumbers { get { return m_WholeNumbers; } set { m_WholeNumbers = value; Set(m_Value); } }

		// Kept between minValue and maxValue (rounded with wholeNumbers); a change raises onValueChanged.
		public float value { get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; } set { Set(value); } }

		/// <summary>
		/// Unity's Slider also moves its fill and handle here and has SetValueWithoutNotify; this
		/// stub has neither, so every stored change raises onValueChanged.
		/// </summary>
		private void Set(float input)
		{
			float newValue = Mathf.Clamp(input, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
			if (m_WholeNumbers) newValue = Mathf.Round(newValue);
			if (m_Value == newValue) return;
			m_Value = newValue;
			m_OnValueChanged.Invoke(newValue);
		}
	}

	public class Scrollbar : Selectable
	{
		[Serializable]
		public class ScrollEvent : UnityEvent<float> { }

		[SerializeField] private float m_Value;
		[SerializeField] private float m_Size = 0.2f;
		[SerializeField] private int m_NumberOfSteps;
		[SerializeField] private ScrollEvent m_OnValueChanged = new ScrollEvent();

		public ScrollEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
		public float size { get { return m_Size; } set { m_Size = Mathf.Clamp01(value); } }
		public int numberOfSteps { get { return m_NumberOfSteps; } set { m_NumberOfSteps = value; Set(m_Value); } }

		// 0..1; with more than one step it snaps to the nearest step.
		public float value
		{
			get { return m_NumberOfSteps > 1 ? Mathf.Round(m_Value * (m_NumberOfSteps - 1)) / (m_NumberOfSteps - 1) : m_Value; }
			set { Set(value); }
		}

		/// <summary>
		/// Unity's Scrollbar also moves its handle rect on a change; this stub moves nothing.
		/// </summary>
		private void Set(float input)
		{
			float old = value;
			m_Value = Mathf.Clamp01(input);
			if (value != old) m_OnValueChanged.Invoke(value);
		}
	}
}
