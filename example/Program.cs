using System;
using UnityEngine;

/// <summary>
/// The start program: does the engine's part and no more. It registers the build list, loads
/// scene 0 and reads typed commands from standard input until it ends.
/// </summary>
public static class Program
{
	public static int Main()
	{
		Scenes.Register();
		Commands.Start();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			if (Console.IsInputRedirected) Console.WriteLine("> " + line);
			Commands.Run(line);
		}
		// Saved as on quit.
		PlayerPrefs.Save();
		return 0;
	}
}
