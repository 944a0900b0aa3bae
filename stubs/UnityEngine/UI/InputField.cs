// Stand-in for Unity's UnityEngine.UI.InputField and TouchScreenKeyboardType (engine not available here).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public enum TouchScreenKeyboardType { Default = 0, ASCIICapable = 1, NumbersAndPunctuation = 2, URL = 3, NumberPad = 4, PhonePad = 5, NamePhonePad = 6, EmailAddress = 7 }
}

namespace UnityEngine.UI
{
	// No text is typed here: the text is set through the property (the player's "type" command),
	// which raises onValueChanged; activating the field selects it and all its text.
	public class InputField : Selectable
	{
		[Serializable]
		public class OnChangeEvent : UnityEvent<string> { }
		[Serializable]
		public class SubmitEvent : UnityEvent<string> { }

		[SerializeField] private string m_Text = string.Empty;
		[SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
		[SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
		[SerializeField] private TouchScreenKeyboardType m_KeyboardType;
		private int m_CaretPosition;
		private int m_SelectAnchor;

		public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
		public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
		public TouchScreenKeyboardType keyboardType { get { return m_KeyboardType; } set { m_KeyboardType = value; } }

		public string text { get { return m_Text; } set { SetText(value, true); } }

		public void SetTextWithoutNotify(string input) { SetText(input, false); }

		private void SetText(string value, bool sendCallback)
		{
			value = value ?? string.Empty;
			if (m_Text == value) return;
			m_Text = value;
			m_CaretPosition = m_SelectAnchor = Mathf.Min(m_CaretPosition, value.Length);
			if (sendCallback) m_OnValueChanged.Invoke(m_Text);
		}

		public int caretPosition { get { return m_CaretPosition; } }
		public int selectionAnchorPosition { get { return m_SelectAnchor; } }

		public bool isFocused { get { return EventSystem.s_Current != null && EventSystem.s_Current.currentSelectedGameObject == gameObject; } }

		/// <summary>
		/// Selects the field and all its text at once; Unity's InputField defers activation to its
		/// next update.
		/// </summary>
		public void ActivateInputField()
		{
			EventSystem.current.SetSelectedGameObject(gameObject);
			m_SelectAnchor = 0;
			m_CaretPosition = m_Text.Length;
		}

		public void MoveTextEnd(bool shift)
		{
			m_CaretPosition = m_Text.Length;
			if (!shift) m_SelectAnchor = m_CaretPosition;
		}
	}
}
