// Stand-in for Unity's UnityEngine.KeyCode (engine not available here).
namespace UnityEngine
{
	// The keys the scripts read, with Unity's values.
	public enum KeyCode
	{
		None = 0,
		Return = 13,
		Escape = 27,
		Space = 32,
		Keypad1 = 257,
		Keypad2 = 258,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		RightControl = 305,
		LeftControl = 306,
	}
}
