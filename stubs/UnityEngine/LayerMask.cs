// Stand-in for the Unity engine (UnityEngine.LayerMask): layer names from a fixed table (the project's layer settings).
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		// Unity's built-in layers, then the game's own layers from 8 on.
		private static readonly Dictionary<string, int> sLayers = new Dictionary<string, int>
		{
			{ "Default", 0 },
			{ "TransparentFX", 1 },
			{ "Ignore Raycast", 2 },
			{ "Water", 4 },
			{ "Throwable", 8 },
			{ "Player", 9 },
			{ "Enemy", 10 },
			{ "Trigger", 11 },
			{ "InvisibleWall", 12 },
			{ "Weapon", 13 },
			{ "Buildings", 14 },
			{ "Bullet", 15 },
			{ "Skybox", 16 },
			{ "mapsystem", 17 },
			{ "Gibs", 18 },
			{ "Interface", 19 },
		};

		// -1 for a name that is not in the table.
		public static int NameToLayer(string layerName)
		{
			int tLayer;
			if (layerName != null && sLayers.TryGetValue(layerName, out tLayer))
				return tLayer;
			return -1;
		}
	}
}
