// The start: does the engine's part of starting the game, and no more.
// It runs frames until the game quits, or for the number of frames given on the command line.
using System;
using UnityEngine;

static class Program
{
	const float FrameTime = 1f / 30f;

	static int Main(string[] args)
	{
		int frames = args.Length > 0 ? int.Parse(args[0]) : 300;
		for (int i = 0; i < frames && !EngineLoop.QuitRequested; i++)
			EngineLoop.RunFrame(FrameTime);
		Debug.Log("The start ran " + Time.frameCount + " frames.");
		return 0;
	}
}
