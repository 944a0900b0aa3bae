/*
 * Lets a UI object be dragged with the pointer and returns it to where the drag began when the
 * drag ends, logging each drag event with its time.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BoundsTest : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	#region Editor
	[SerializeField] private Text outputText;
	#endregion

	#region Properties
	private Transform _p = null;
	private Transform parent { get { if (!_p) _p = transform.parent; return _p; } }
	private Vector3 startPos;
	private Vector3 position { get { return transform.position; } set { transform.position = value; } }
	private string output
	{
		get { return outputText.text; }
		set
		{
			// Keeps only the last numLines pieces split on newlines. Each entry ends with '\n', so
			// the final piece is empty and at most 19 entries stay visible.
			var final = value.Split('\n').Reverse().Take(numLines).Reverse().Aggregate((a, b) => a + '\n' + b);
			outputText.text = final;
		}
	}
	int numLines = 20;
	#endregion

	// Use this for initialization
	void Start ()
	{
		
	}

	#region IBeginDragHandler
	public void OnBeginDrag(PointerEventData eventData)
	{
		output += string.Format("{0:f2}: BeginDrag\n", Time.time);
		// The drag start position is saved here so OnEndDrag can put the object back.
		startPos = position;
	}
	#endregion

	#region IDragHandler
	public void OnDrag(PointerEventData eventData)
	{
		output += string.Format("{0:f2}: Drag\n", Time.time);
		position = eventData.position;
	}
	#endregion

	#region IEndDragHandler
	public void OnEndDrag(PointerEventData eventData)
	{
		output += string.Format("{0:f2}: EndDrag\n", Time.time);
		position = startPos;
	}
	#endregion
}
