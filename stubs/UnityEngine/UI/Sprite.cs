// Stand-in for Unity's UnityEngine.Sprite (engine not available here).
namespace UnityEngine
{
	// An image asset; nothing is drawn, so a sprite is only something to assign and compare.
	public sealed class Sprite : Object
	{
		internal Sprite() { }
	}
}
