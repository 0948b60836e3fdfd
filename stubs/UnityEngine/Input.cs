// Stand-in for the Unity engine (UnityEngine.Input): key, button, axis and mouse state set by the host or tests.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// The setters change the live state; Runtime.Step takes it over at the start of each frame, and the
	// Down/Up answers are the changes between the previous frame and this one.
	public static class Input
	{
		private static HashSet<KeyCode> pLiveKeys = new HashSet<KeyCode>();
		private static HashSet<KeyCode> pKeys = new HashSet<KeyCode>();
		private static HashSet<KeyCode> pPrevKeys = new HashSet<KeyCode>();
		private static Dictionary<string, float> pLiveAxes = new Dictionary<string, float>();
		private static Dictionary<string, float> pAxes = new Dictionary<string, float>();
		private static HashSet<string> pButtons = new HashSet<string>();
		private static HashSet<string> pPrevButtons = new HashSet<string>();
		// Unity's default input settings for the axes the game reads from keys: the negative and the positive keys.
		private static readonly string[] pKeyAxisNames = { "Horizontal", "Vertical", "Fire1", "Jump" };
		private static readonly KeyCode[][] pNegativeKeys = { new[] { KeyCode.LeftArrow, KeyCode.A }, new[] { KeyCode.DownArrow, KeyCode.S }, new KeyCode[0], new KeyCode[0] };
		private static readonly KeyCode[][] pPositiveKeys = { new[] { KeyCode.RightArrow, KeyCode.D }, new[] { KeyCode.UpArrow, KeyCode.W }, new[] { KeyCode.Mouse0 }, new[] { KeyCode.Space } };

		// --- Host side ---

		public static void SetKey(KeyCode key, bool down)
		{
			if (down)
				pLiveKeys.Add(key);
			else
				pLiveKeys.Remove(key);
		}

		// A virtual axis ("Horizontal", "Fire1", "Mouse X"...); non-zero also counts as its button held.
		public static void SetAxis(string axisName, float value)
		{
			if (value == 0f)
				pLiveAxes.Remove(axisName);
			else
				pLiveAxes[axisName] = value;
		}

		// 0 left, 1 right, 2 middle (the same as KeyCode.Mouse0..Mouse2).
		public static void SetMouseButton(int button, bool down)
		{
			SetKey(KeyCode.Mouse0 + button, down);
		}

		// Releases everything (seen as Up edges on the next frame).
		public static void ClearAll()
		{
			pLiveKeys.Clear();
			pLiveAxes.Clear();
		}

		// Start of a frame: the live state becomes this frame's state.
		internal static void Latch()
		{
			HashSet<KeyCode> tKeys = pPrevKeys;
			pPrevKeys = pKeys;
			pKeys = tKeys;
			pKeys.Clear();
			pKeys.UnionWith(pLiveKeys);

			pAxes = new Dictionary<string, float>(pLiveAxes);
			// The keys of Unity's input settings drive their axes, unless the axis is set itself.
			for (int i = 0; i < pKeyAxisNames.Length; i++)
			{
				float tValue = (Array.Exists(pPositiveKeys[i], pKeys.Contains) ? 1f : 0f) - (Array.Exists(pNegativeKeys[i], pKeys.Contains) ? 1f : 0f);
				if (tValue != 0f && !pAxes.ContainsKey(pKeyAxisNames[i]))
					pAxes[pKeyAxisNames[i]] = tValue;
			}

			HashSet<string> tButtons = pPrevButtons;
			pPrevButtons = pButtons;
			pButtons = tButtons;
			pButtons.Clear();
			foreach (KeyValuePair<string, float> axis in pAxes)
				pButtons.Add(axis.Key);
		}

		internal static void ResetAll()
		{
			ClearAll();
			pKeys.Clear();
			pPrevKeys.Clear();
			pAxes.Clear();
			pButtons.Clear();
			pPrevButtons.Clear();
		}

		// --- Game side ---

		public static bool GetKey(KeyCode key) { return pKeys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return pKeys.Contains(key) && !pPrevKeys.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !pKeys.Contains(key) && pPrevKeys.Contains(key); }

		public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }
		public static bool GetKeyUp(string name) { return GetKeyUp(KeyFromName(name)); }

		public static float GetAxis(string axisName)
		{
			float value;
			return pAxes.TryGetValue(axisName, out value) ? value : 0f;
		}

		public static float GetAxisRaw(string axisName)
		{
			return GetAxis(axisName);
		}

		public static bool GetButtonDown(string buttonName) { return pButtons.Contains(buttonName) && !pPrevButtons.Contains(buttonName); }
		public static bool GetButtonUp(string buttonName) { return !pButtons.Contains(buttonName) && pPrevButtons.Contains(buttonName); }

		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

		// The Unity key names the game uses: "1".."6" (the number row), "c", "o" and "v".
		private static KeyCode KeyFromName(string name)
		{
			switch ((name ?? "").ToLowerInvariant())
			{
				case "1": return KeyCode.Alpha1;
				case "2": return KeyCode.Alpha2;
				case "3": return KeyCode.Alpha3;
				case "4": return KeyCode.Alpha4;
				case "5": return KeyCode.Alpha5;
				case "6": return KeyCode.Alpha6;
				case "c": return KeyCode.C;
				case "o": return KeyCode.O;
				case "v": return KeyCode.V;
			}
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}
	}
}
