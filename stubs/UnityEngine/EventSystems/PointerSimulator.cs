// Stand-in for the pointer input that Unity's StandaloneInputModule and ExecuteEvents deliver (engine not available here).
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	// Delivers the left mouse button's events to objects as Unity's input module would: a handler
	// is every enabled component of the receiving object that implements the event's interface;
	// down, click and drop go to the nearest object up the hierarchy that has one.
	public static class PointerSimulator
	{
		private static GameObject s_Hovered;
		private static GameObject s_Pressed;

		// Moves the pointer onto go: exit for the objects it leaves, enter for the ones it reaches.
		public static void Enter(GameObject go)
		{
			List<GameObject> oldPath = Ancestors(s_Hovered), newPath = Ancestors(go);
			PointerEventData data = NewData(go);
			foreach (GameObject left in oldPath)
				if (!newPath.Contains(left)) Execute<IPointerExitHandler>(left, h => h.OnPointerExit(data));
			foreach (GameObject reached in newPath)
				if (!oldPath.Contains(reached)) Execute<IPointerEnterHandler>(reached, h => h.OnPointerEnter(data));
			s_Hovered = go;
		}

		// Moves the pointer off go and its parents.
		public static void Exit(GameObject go)
		{
			PointerEventData data = NewData(go);
			foreach (GameObject left in Ancestors(go)) Execute<IPointerExitHandler>(left, h => h.OnPointerExit(data));
			s_Hovered = null;
		}

		public static void Down(GameObject go) { s_Pressed = Press(go, NewData(go)); }

		public static void Up(GameObject go)
		{
			PointerEventData data = NewData(go);
			GameObject target = s_Pressed != null ? s_Pressed : GetEventHandler<IPointerUpHandler>(go);
			Execute<IPointerUpHandler>(target, h => h.OnPointerUp(data));
			s_Pressed = null;
		}

		public static void Click(GameObject go)
		{
			Enter(go);
			PointerEventData data = NewData(go);
			GameObject pressed = Press(go, data);
			Execute<IPointerUpHandler>(pressed, h => h.OnPointerUp(data));
			data.clickCount = 1;
			if (pressed != null && pressed == GetEventHandler<IPointerClickHandler>(go))
				Execute<IPointerClickHandler>(pressed, h => h.OnPointerClick(data));
			data.pointerPress = null;
		}

		// Presses on from, drags to the position of to and releases there: up, then click or drop
		// on to, then end drag, in the order Unity's input module uses.
		public static void Drag(GameObject from, GameObject to)
		{
			Enter(from);
			PointerEventData data = NewData(from);
			GameObject pressed = Press(from, data);
			bool eligibleForClick = true;
			data.pointerDrag = GetEventHandler<IDragHandler>(from);
			if (data.pointerDrag != null)
			{
				Execute<IBeginDragHandler>(data.pointerDrag, h => h.OnBeginDrag(data));
				data.dragging = true;
				if (pressed != data.pointerDrag)
				{
					Execute<IPointerUpHandler>(pressed, h => h.OnPointerUp(data));
					eligibleForClick = false;
					pressed = null;
				}
				Vector2 end = PositionOf(to);
				data.delta = end - data.position;
				data.position = end;
				Execute<IDragHandler>(data.pointerDrag, h => h.OnDrag(data));
			}
			Enter(to);
			Input.mousePosition = PositionOf(to);
			Execute<IPointerUpHandler>(pressed, h => h.OnPointerUp(data));
			if (eligibleForClick && pressed != null && pressed == GetEventHandler<IPointerClickHandler>(to))
				Execute<IPointerClickHandler>(pressed, h => h.OnPointerClick(data));
			else if (data.dragging)
				Execute<IDropHandler>(GetEventHandler<IDropHandler>(to), h => h.OnDrop(data));
			if (data.dragging)
				Execute<IEndDragHandler>(data.pointerDrag, h => h.OnEndDrag(data));
			data.dragging = false;
			data.pointerDrag = null;
			data.pointerPress = null;
		}

		// A click or drag is also the left button going down and up in Input (the next two frames), at the pointer.
		private static GameObject Press(GameObject go, PointerEventData data)
		{
			Input.PressMouse(0);
			Input.mousePosition = data.position;
			GameObject pressed = GetEventHandler<IPointerDownHandler>(go);
			Execute<IPointerDownHandler>(pressed, h => h.OnPointerDown(data));
			if (pressed == null) pressed = GetEventHandler<IPointerClickHandler>(go);
			data.pointerPress = pressed;
			return pressed;
		}

		private static PointerEventData NewData(GameObject go)
		{
			Vector2 position = PositionOf(go);
			return new PointerEventData(EventSystem.current)
			{
				button = PointerEventData.InputButton.Left,
				position = position,
				pressPosition = position,
				pointerEnter = go,
			};
		}

		private static Vector2 PositionOf(GameObject go) { return go != null ? (Vector2)go.transform.position : Vector2.zero; }

		private static List<GameObject> Ancestors(GameObject go)
		{
			var list = new List<GameObject>();
			for (Transform t = go != null ? go.transform : null; t != null; t = t.parent) list.Add(t.gameObject);
			return list;
		}

		private static List<T> Handlers<T>(GameObject go) where T : class, IEventSystemHandler
		{
			var list = new List<T>();
			if (go == null || !go.activeInHierarchy) return list;
			foreach (Component c in go.GetComponents<Component>())
				if (c is T handler && (!(c is Behaviour b) || b.isActiveAndEnabled)) list.Add(handler);
			return list;
		}

		private static GameObject GetEventHandler<T>(GameObject go) where T : class, IEventSystemHandler
		{
			for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
				if (Handlers<T>(t.gameObject).Count > 0) return t.gameObject;
			return null;
		}

		private static void Execute<T>(GameObject go, Action<T> call) where T : class, IEventSystemHandler
		{
			foreach (T handler in Handlers<T>(go))
			{
				try { call(handler); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}
	}
}
