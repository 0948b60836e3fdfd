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
		private static HashSet<string> pLiveButtons = new HashSet<string>();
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

		// A virtual button ("Jump", "Zoom"...); held also reads as axis value 1 when the axis is not set.
		public static void SetButton(string buttonName, bool down)
		{
			if (down)
				pLiveButtons.Add(buttonName);
			else
				pLiveButtons.Remove(buttonName);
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
			pLiveButtons.Clear();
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
			pButtons.UnionWith(pLiveButtons);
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

		public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }
		public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }
		public static bool GetKeyUp(string name) { return GetKeyUp(KeyFromName(name)); }

		public static float GetAxis(string axisName)
		{
			float value;
			if (pAxes.TryGetValue(axisName, out value))
				return value;
			return pButtons.Contains(axisName) ? 1f : 0f;
		}

		public static float GetAxisRaw(string axisName)
		{
			return GetAxis(axisName);
		}

		public static bool GetButton(string buttonName) { return pButtons.Contains(buttonName); }
		public static bool GetButtonDown(string buttonName) { return pButtons.Contains(buttonName) && !pPrevButtons.Contains(buttonName); }
		public static bool GetButtonUp(string buttonName) { return !pButtons.Contains(buttonName) && pPrevButtons.Contains(buttonName); }

		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

		// Unity's key names: "a".."z", "0".."9", "[0]".."[9]" (keypad), "space", "escape", "left shift", "f1"...
		private static KeyCode KeyFromName(string name)
		{
			string n = (name ?? "").ToLowerInvariant();
			if (n.Length == 1)
			{
				char c = n[0];
				if (c >= 'a' && c <= 'z')
					return KeyCode.A + (c - 'a');
				if (c >= '0' && c <= '9')
					return KeyCode.Alpha0 + (c - '0');
				switch (c)
				{
					case ' ': return KeyCode.Space;
					case ',': return KeyCode.Comma;
					case '-': return KeyCode.Minus;
					case '.': return KeyCode.Period;
					case '/': return KeyCode.Slash;
					case ';': return KeyCode.Semicolon;
					case '=': return KeyCode.Equals;
					case '[': return KeyCode.LeftBracket;
					case '\\': return KeyCode.Backslash;
					case ']': return KeyCode.RightBracket;
					case '`': return KeyCode.BackQuote;
				}
			}
			if (n.Length == 3 && n[0] == '[' && n[2] == ']' && n[1] >= '0' && n[1] <= '9')
				return KeyCode.Keypad0 + (n[1] - '0');
			if (n.Length >= 2 && n[0] == 'f')
			{
				int f;
				if (int.TryParse(n.Substring(1), out f) && f >= 1 && f <= 12)
					return KeyCode.F1 + (f - 1);
			}
			switch (n)
			{
				case "space": return KeyCode.Space;
				case "escape": return KeyCode.Escape;
				case "return": return KeyCode.Return;
				case "enter": return KeyCode.KeypadEnter;
				case "tab": return KeyCode.Tab;
				case "backspace": return KeyCode.Backspace;
				case "delete": return KeyCode.Delete;
				case "insert": return KeyCode.Insert;
				case "home": return KeyCode.Home;
				case "end": return KeyCode.End;
				case "page up": return KeyCode.PageUp;
				case "page down": return KeyCode.PageDown;
				case "up": return KeyCode.UpArrow;
				case "down": return KeyCode.DownArrow;
				case "left": return KeyCode.LeftArrow;
				case "right": return KeyCode.RightArrow;
				case "left shift": return KeyCode.LeftShift;
				case "right shift": return KeyCode.RightShift;
				case "left ctrl": return KeyCode.LeftControl;
				case "right ctrl": return KeyCode.RightControl;
				case "left alt": return KeyCode.LeftAlt;
				case "right alt": return KeyCode.RightAlt;
				case "mouse 0": return KeyCode.Mouse0;
				case "mouse 1": return KeyCode.Mouse1;
				case "mouse 2": return KeyCode.Mouse2;
			}
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}
	}
}
