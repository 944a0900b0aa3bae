/*
 * Adds an arrow symbol to a CacheQueue on each arrow-key release and redraws the whole queue,
 * comma-joined, every frame.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CacheTest : MonoBehaviour
{
	[SerializeField] private Text output = default;

	private CacheQueue<string> queue = new CacheQueue<string>();

	private void Update()
	{
		if (Input.GetKeyUp(KeyCode.UpArrow))
		{
			queue.Enqueue("^");
		}
		if (Input.GetKeyUp(KeyCode.DownArrow))
		{
			queue.Enqueue("v");
		}
		if (Input.GetKeyUp(KeyCode.LeftArrow))
		{
			queue.Enqueue("<");
		}
		if (Input.GetKeyUp(KeyCode.RightArrow))
		{
			queue.Enqueue(">");
		}
		DrawQueue();
	}

	private void DrawQueue()
	{
		// Aggregate throws on an empty sequence, hence the placeholder text.
		if (queue.Count > 0)
		{
			output.text = queue.Aggregate((a, b) => a + ", " + b);
		}
		else
		{
			output.text = "[Empty]";
		}
	}
}
