// The start: does the engine's part and no more. It registers what each scene holds, loads the
// first scene and runs the engine stand-in's frame loop until the process is ended
// (--frames N: stop after N frames).
using System;
using UnityEngine;

static class Program
{
	static void Main(string[] args)
	{
		int frames = -1;
		for (int i = 0; i < args.Length - 1; i++)
		{
			if (args[i] == "--frames")
				frames = int.Parse(args[i + 1]);
		}
		EngineLoop.Run(frames);
		Console.WriteLine(EngineLoop.FrameCount + " frames");
	}
}
