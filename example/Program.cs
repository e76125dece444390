// The start: builds the scene, runs its frames and takes typed commands, one a line:
//   down left|right X Y   press a mouse button at pixel X,Y (origin bottom left)
//   move X Y              move the mouse
//   up left|right         release a mouse button
//   key K                 press and release key K
//   wait S                let S seconds pass
// After each it prints what the texts on screen say, the route and the van, in pixels.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		if (args.Length > 0) JourneyPlannerGameController.loadPath = args[0];
		Scene.Build();
		Host.RunFrames(2);
		Print();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) continue;
			Console.WriteLine("> " + line.Trim());
			if (!Run(words)) Console.WriteLine("unknown command: " + line.Trim());
			Print();
		}
	}

	static float Number(string word) { return float.Parse(word, CultureInfo.InvariantCulture); }

	static bool Run(string[] w)
	{
		switch (w[0])
		{
			case "down" when w.Length == 4:
			case "up" when w.Length == 2:
				if (w[1] != "left" && w[1] != "right") return false;
				if (w[0] == "down") Input.SetMousePosition(new Vector3(Number(w[2]), Number(w[3]), 0));
				Input.SetMouseButton(w[1] == "left" ? 0 : 1, w[0] == "down");
				Host.RunFrames(1);
				return true;
			case "move" when w.Length == 3:
				Input.SetMousePosition(new Vector3(Number(w[1]), Number(w[2]), 0));
				Host.RunFrames(1);
				return true;
			case "key" when w.Length == 2:
				Input.SetKey(w[1], true);
				Host.RunFrames(1);
				Input.SetKey(w[1], false);
				Host.RunFrames(1);
				return true;
			case "wait" when w.Length == 2:
				Host.RunSeconds(Number(w[1]));
				return true;
		}
		return false;
	}

	static string Pixel(Vector3 world)
	{
		Vector3 p = Camera.main.WorldToScreenPoint(world);
		return "(" + Mathf.RoundToInt(p.x) + "," + Mathf.RoundToInt(p.y) + ")";
	}

	static void Print()
	{
		GUIScreen screen = GUIController.me.currentScreen;
		Console.WriteLine("[" + (screen ? screen.name : "no screen") + " screen]");
		if (screen)
			foreach (TextMesh text in screen.GetComponentsInChildren<TextMesh>())
				if (text.text != "") Console.WriteLine("  " + text.text.Replace("\n", "\n  "));
		JourneyPlannerGameController game = JourneyPlannerGameController.me2;
		Console.WriteLine("  route: " + string.Join(" ", game.path.curveControlPoints.Select(p => Pixel(p.transform.position))));
		Console.WriteLine("  van: " + Pixel(Scene.van.transform.position));
	}
}
