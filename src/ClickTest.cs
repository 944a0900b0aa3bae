/*
 * Shows pointer state on an image and a label: green and "Clicked" on a click, white and "Idle"
 * again about 0.1 s later. The drag methods set red and white states with log messages.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ClickTest : MonoBehaviour, IPointerClickHandler
{
	#region Editor
	[SerializeField] private Image image;
	[SerializeField] private Text text;
	#endregion

	public void OnBeginDrag(PointerEventData eventData)
	{
		image.color = Color.red;
		text.text = "Dragging";
		Debug.Log("Dragged");
	}

	public void OnDrag(PointerEventData eventData)
	{
		
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		image.color = Color.white;
		text.text = "Idle";
		Debug.Log("Idle");
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		image.color = Color.green;
		text.text = "Clicked";
		// Invoke finds the method by its name string, so renaming Clear would stop the reset.
		Invoke("Clear", 0.1f);
	}

	private void Clear()
	{
		image.color = Color.white;
		text.text = "Idle";
	}
}
