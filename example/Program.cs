// The start's entry: builds the main scene (or with `--scene TypeName` a diagnostic scene) and hands over to the player.
using System;

public static class Program
{
	public static void Main(string[] args)
	{
		Console.OutputEncoding = System.Text.Encoding.UTF8;
		int scene = Array.IndexOf(args, "--scene");
		if (scene >= 0 && scene + 1 < args.Length) {
			AppStart.BuildDiagnostic(args[scene + 1]);
		} else {
			AppStart.BuildMain();
		}
		UnityEngine.Player.Run(Console.In, Console.Out);
	}
}
