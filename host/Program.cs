using System;
using UnityEngine;

// The start: does the engine's part (resources, data folder, the scenes) and runs the frame loop.
public static class Program
{
	public static int Main(string[] args)
	{
		int frames = args.Length > 0 ? int.Parse(args[0]) : 600;
		string data = args.Length > 1 ? args[1] : null;
		GameHost.Start(data, args.Length > 2 ? args[2] : "intro");
		GameHost.Run(frames);
		Console.WriteLine("Ran " + frames + " frames; screen: " + GameHost.CurrentScreenName);
		return 0;
	}
}
