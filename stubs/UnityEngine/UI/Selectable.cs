// Stand-in for Unity's UnityEngine.UI.Selectable and ColorBlock (engine not available here).
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[Serializable]
	public struct ColorBlock
	{
		public Color normalColor { get; set; }
		public Color highlightedColor { get; set; }
		public Color pressedColor { get; set; }
		public Color disabledColor { get; set; }
		public float colorMultiplier { get; set; }
		public float fadeDuration { get; set; }

		public static ColorBlock defaultColorBlock
		{
			get
			{
				return new ColorBlock
				{
					normalColor = new Color(1f, 1f, 1f, 1f),
					highlightedColor = new Color(0.96f, 0.96f, 0.96f, 1f),
					pressedColor = new Color(0.78f, 0.78f, 0.78f, 1f),
					disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f),
					colorMultiplier = 1f,
					fadeDuration = 0.1f,
				};
			}
		}
	}

	// The state follows the pointer (enter, exit, down, up) and interactable; every change runs
	// DoStateTransition, whose default tints targetGraphic with the state's colour.
	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
	{
		/// <summary>
		/// There is no Selected state, so a selected control that the pointer is not over shows
		/// normalColor; Unity's Selectable has a Selected state with its own colour.
		/// </summary>
		protected enum SelectionState { Normal, Highlighted, Pressed, Disabled }

		[SerializeField] private ColorBlock m_Colors = ColorBlock.defaultColorBlock;
		[SerializeField] private bool m_Interactable = true;
		private Graphic m_TargetGraphic;
		private bool isPointerInside;
		private bool isPointerDown;

		public ColorBlock colors { get { return m_Colors; } set { m_Colors = value; OnSetProperty(); } }

		public Graphic targetGraphic { get { return m_TargetGraphic; } set { m_TargetGraphic = value; OnSetProperty(); } }

		public bool interactable
		{
			get { return m_Interactable; }
			set
			{
				if (m_Interactable == value) return;
				m_Interactable = value;
				if (!value && EventSystem.s_Current != null && EventSystem.s_Current.currentSelectedGameObject == gameObject)
					EventSystem.s_Current.SetSelectedGameObject(null);
				OnSetProperty();
			}
		}

		// False when this or an enclosing CanvasGroup (up to one that ignores its parents) is off.
		public virtual bool IsInteractable()
		{
			if (!m_Interactable) return false;
			for (Transform t = transform; t != null; t = t.parent)
			{
				foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
				{
					if (!group.enabled) continue;
					if (!group.interactable) return false;
					if (group.ignoreParentGroups) return true;
				}
			}
			return true;
		}

		protected SelectionState currentSelectionState
		{
			get
			{
				if (!IsInteractable()) return SelectionState.Disabled;
				if (isPointerDown && isPointerInside) return SelectionState.Pressed;
				if (isPointerInside) return SelectionState.Highlighted;
				return SelectionState.Normal;
			}
		}

		protected override void Awake()
		{
			if (m_TargetGraphic == null) m_TargetGraphic = GetComponent<Graphic>();
		}

		protected override void OnEnable()
		{
			DoStateTransition(currentSelectionState, true);
		}

		/// <summary>
		/// Only clears the pointer flags; Unity's Selectable also clears its visual state here,
		/// which resets the tint on the target graphic.
		/// </summary>
		protected override void OnDisable()
		{
			isPointerInside = false;
			isPointerDown = false;
		}

		public virtual void Select()
		{
			EventSystem.current.SetSelectedGameObject(gameObject);
		}

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			if (IsInteractable()) EventSystem.current.SetSelectedGameObject(gameObject, eventData);
			isPointerDown = true;
			EvaluateAndTransition();
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			isPointerDown = false;
			EvaluateAndTransition();
		}

		public virtual void OnPointerEnter(PointerEventData eventData)
		{
			isPointerInside = true;
			EvaluateAndTransition();
		}

		public virtual void OnPointerExit(PointerEventData eventData)
		{
			isPointerInside = false;
			EvaluateAndTransition();
		}

		/// <summary>
		/// Always applies a colour tint; Unity's Selectable chooses by its transition setting,
		/// which can also swap sprites, run an animation or do nothing.
		/// </summary>
		protected virtual void DoStateTransition(SelectionState state, bool instant)
		{
			if (!gameObject.activeInHierarchy || m_TargetGraphic == null) return;
			Color tint;
			switch (state)
			{
				case SelectionState.Highlighted: tint = m_Colors.highlightedColor; break;
				case SelectionState.Pressed: tint = m_Colors.pressedColor; break;
				case SelectionState.Disabled: tint = m_Colors.disabledColor; break;
				default: tint = m_Colors.normalColor; break;
			}
			m_TargetGraphic.CrossFadeColor(tint * m_Colors.colorMultiplier, instant ? 0f : m_Colors.fadeDuration, true, true);
		}

		private void EvaluateAndTransition()
		{
			if (IsActive() && IsInteractable()) DoStateTransition(currentSelectionState, false);
		}

		private void OnSetProperty()
		{
			DoStateTransition(currentSelectionState, false);
		}
	}
}
