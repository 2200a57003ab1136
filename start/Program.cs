using System;
using UnityEngine;

// The start: loads a scene (Menus unless another is named), runs frames, and takes the player's
// input as typed lines (see Commands). Application.Quit or the end of the input ends it.
public static class Program
{
	public static int Main(string[] args)
	{
		Scenes.Register();
		EngineLoop.LoadScene(args.Length > 0 ? args[0] : "Menus");
		EngineLoop.Frames(1);
		string line;
		while (!EngineLoop.QuitRequested && (line = Console.ReadLine()) != null)
		{
			Console.WriteLine("> " + line);
			Console.Write(Commands.Run(line));
		}
		return 0;
	}
}
