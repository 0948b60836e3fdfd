/*
 * What a player does, one step at a time, as the host and the tests give it:
 *   NAME                 a click on the button of that name (NGUI tells the interface OnButton)
 *   key:K[:FRAMES]       a key held (KeyCode name: P, W, Space, Escape, 1...), 1 frame by default
 *   axis:NAME=V[:FRAMES] a virtual axis or button held at V (Vertical=1, Fire1=1, Jump=1), 1 frame by default
 *   mouse:B[:FRAMES]     a mouse button held (0 left, 1 right, 2 middle), 1 frame by default
 *   wait:SECONDS         frames for that many seconds of real time
 * A click is followed by one frame. What a step held is released after it, and one frame lets the
 * game see the release.
 */
using System;
using System.Globalization;
using UnityEngine;

public static class Steps
{
	public static void Run(string aStep)
	{
		string[] tParts = aStep.Split(':');
		switch (tParts[0])
		{
			case "wait":
				Runtime.RunSeconds(Number(tParts, 1, 0f));
				return;
			case "key":
				Input.SetKey(Key(tParts[1]), true);
				break;
			case "axis":
				string[] tAxis = tParts[1].Split('=');
				Input.SetAxis(tAxis[0], tAxis.Length > 1 ? float.Parse(tAxis[1], CultureInfo.InvariantCulture) : 1f);
				break;
			case "mouse":
				Input.SetMouseButton(int.Parse(tParts[1], CultureInfo.InvariantCulture), true);
				break;
			default:
				if (tParts.Length > 1)
					throw new ArgumentException("Unknown step: " + aStep);
				Click(aStep);
				Runtime.Step();
				return;
		}
		Runtime.Run((int)Number(tParts, 2, 1f));
		Input.ClearAll();
		Runtime.Step();
	}

	// NGUI's button message: the button object when the scene shows one of that name; a button that the
	// scene holds but hides takes no click; a name that the scene holds nowhere is sent as the name.
	public static void Click(string aButton)
	{
		GameObject tInterface = GameObject.Find("Interface");
		if (tInterface == null)
			throw new InvalidOperationException("No interface to click " + aButton + " on");
		GameObject tButton = GameObject.Find(aButton);
		if (tButton != null)
			tInterface.SendMessage("OnButton", tButton);
		else if (Runtime.InScene(aButton))
			Console.WriteLine(aButton + " is not on screen");
		else
			tInterface.SendMessage("OnButton", aButton);
	}

	private static float Number(string[] aParts, int aIndex, float aDefault)
	{
		return aParts.Length > aIndex ? float.Parse(aParts[aIndex], CultureInfo.InvariantCulture) : aDefault;
	}

	// A KeyCode by name; a single digit is the number row.
	private static KeyCode Key(string aName)
	{
		if (aName.Length == 1 && char.IsDigit(aName[0]))
			aName = "Alpha" + aName;
		return (KeyCode)Enum.Parse(typeof(KeyCode), aName, true);
	}
}
