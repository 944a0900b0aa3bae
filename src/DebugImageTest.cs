/*
 * Sets the text to "1" or "2" when keypad 1 or 2 is pressed. Keypad 1 wins if both are pressed in
 * one frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugImageTest : MonoBehaviour
{
	[SerializeField]
	private Text output;

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Keypad1))
		{
			output.text = "1";
		}
		else if (Input.GetKeyDown(KeyCode.Keypad2))
		{
			output.text = "2";
		}
	}
}
