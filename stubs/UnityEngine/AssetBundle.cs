// Stand-in for the Unity engine (UnityEngine.AssetBundle): bundles read from small JSON descriptions; art not described gives placeholders.
//
// A bundle is <Runtime.BundlesPath>/<bundleName>.json (no file: an empty bundle). Every part is optional:
// {
//   "objects": { "<assetName>": <node>, ... },      GameObject assets, looked up by the full asset name, then by its last segment
//   "sounds":  { "<clipName>": <lengthSeconds>, ... } when present, an AudioClip not listed is null (else any clip is a blank 1 s one)
// }
// <node> (a GameObject; only "children" nodes become its children, in order):
// {
//   "name": "Spawner_A",                               default: the asset name's last segment (root) or "GameObject"
//   "position": [x, y, z], "rotation": [x, y, z] (local Euler degrees), "scale": [x, y, z],
//   "layer": "Buildings" (a layer name or number), "tag": "Hittable", "active": false,
//   "box":    { "center": [x, y, z], "size": [x, y, z], "isTrigger": false },       BoxCollider
//   "sphere": { "center": [x, y, z], "radius": r, "isTrigger": false },             SphereCollider
//   "mesh":   { "center": [x, y, z], "size": [x, y, z], "isTrigger": false },       MeshCollider, taken as a box
//   "renderer": true, or { "center": [x, y, z], "size": [x, y, z] } (the mesh's local box, default a unit box at the origin),
//   "rigidbody": { "mass": 1, "useGravity": true, "isKinematic": false },
//   "animations": { "<clipName>": <lengthSeconds>, ... }              Animation with these clips; the first is the default clip
//   "keyed": true,                                                     a bone the clips of the Animation above it key: while one
//                                                                      plays, the node's described pose is written back each frame
//   "particles": <durationSeconds>,                                    ParticleSystem
//   "children": [ <node>, ... ]
// }
// A described tree answers only what it holds (its nodes are not placeholders).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		private JsonElement pObjects, pSounds;                 // default (Undefined) when the bundle does not have them
		private Dictionary<string, Object> pLoaded = new Dictionary<string, Object>();

		public static AssetBundle CreateFromFile(string bundleName)
		{
			AssetBundle tBundle = new AssetBundle();
			tBundle.name = bundleName;
			string tFile = Runtime.BundlesPath == null ? null : Path.Combine(Runtime.BundlesPath, bundleName + ".json");
			if (tFile != null && File.Exists(tFile))
			{
				using (JsonDocument tDoc = JsonDocument.Parse(File.ReadAllText(tFile)))
				{
					JsonElement tRoot = tDoc.RootElement.Clone();
					tRoot.TryGetProperty("objects", out tBundle.pObjects);
					tRoot.TryGetProperty("sounds", out tBundle.pSounds);
				}
			}
			return tBundle;
		}

		// The same asset (name and type) gives the same object each time, as a bundle's assets are shared.
		public Object Load(string name, Type type)
		{
			string tKey = name + "|" + (type == null ? "" : type.Name);
			Object tAsset;
			if (!pLoaded.TryGetValue(tKey, out tAsset) || tAsset == null)   // remade once destroyed (e.g. by Runtime.Reset)
				pLoaded[tKey] = tAsset = Make(name, type ?? typeof(GameObject));
			return tAsset;
		}

		// Forgets the loaded assets; later loads make them anew.
		public void Unload(bool unloadAllLoadedObjects)
		{
			pLoaded.Clear();
		}

		private Object Make(string aName, Type aType)
		{
			string tShort = aName.Substring(aName.LastIndexOf('/') + 1);
			JsonElement tNode;
			if (aType.IsAssignableFrom(typeof(GameObject)))
			{
				if (Find(pObjects, aName, tShort, out tNode))
					return Build(tNode, tShort, null);
				return GameObject.CreatePlaceholder(tShort);
			}
			if (aType == typeof(AudioClip))
			{
				if (pSounds.ValueKind != JsonValueKind.Object)
					return new AudioClip(tShort, 1f);
				return Find(pSounds, aName, tShort, out tNode) ? new AudioClip(tShort, tNode.GetSingle()) : null;
			}
			if (aType == typeof(Material))
				return new Material(tShort);
			if (aType == typeof(Texture) || aType == typeof(Texture2D))
				return new Texture2D(1, 1) { name = tShort };
			if (aType == typeof(PhysicMaterial))
				return new PhysicMaterial(tShort);
			if (aType == typeof(AnimationClip))
				return new AnimationClip(tShort, 1f);
			return null;
		}

		private static bool Find(JsonElement aTable, string aName, string aShort, out JsonElement aValue)
		{
			aValue = default(JsonElement);
			return aTable.ValueKind == JsonValueKind.Object && (aTable.TryGetProperty(aName, out aValue) || aTable.TryGetProperty(aShort, out aValue));
		}

		// Makes the node's object as an asset template, with its parts and children.
		private static GameObject Build(JsonElement aNode, string aDefaultName, Transform aParent)
		{
			JsonElement e;
			GameObject tGO = GameObject.CreateTemplate(aNode.TryGetProperty("name", out e) ? e.GetString() : aDefaultName);
			Transform t = tGO.transform;
			if (aParent != null)
				t.parent = aParent;
			// The described pose is local, as in a prefab: a node without one sits at its parent's origin.
			t.localPosition = aNode.TryGetProperty("position", out e) ? Vec(e) : Vector3.zero;
			t.localRotation = aNode.TryGetProperty("rotation", out e) ? Quaternion.Euler(Vec(e)) : Quaternion.identity;
			t.localScale = aNode.TryGetProperty("scale", out e) ? Vec(e) : Vector3.one;
			if (aNode.TryGetProperty("keyed", out e) && e.GetBoolean())
			{
				t.keyed = true;
				t.keyPos = t.localPos;
				t.keyRot = t.localRot;
				t.keyScl = t.localScl;
			}
			if (aNode.TryGetProperty("layer", out e))
			{
				int tLayer = e.ValueKind == JsonValueKind.Number ? e.GetInt32() : LayerMask.NameToLayer(e.GetString());
				if (tLayer < 0)
					throw new FormatException("Unknown layer " + e + " on " + tGO.name);
				tGO.layer = tLayer;
			}
			if (aNode.TryGetProperty("tag", out e))
				tGO.tag = e.GetString();
			if (aNode.TryGetProperty("box", out e))
			{
				BoxCollider c = tGO.AddComponent<BoxCollider>();
				c.center = Vec(e, "center", Vector3.zero);
				c.size = Vec(e, "size", Vector3.one);
				c.isTrigger = Bool(e, "isTrigger", false);
			}
			if (aNode.TryGetProperty("sphere", out e))
			{
				SphereCollider c = tGO.AddComponent<SphereCollider>();
				c.center = Vec(e, "center", Vector3.zero);
				c.radius = Num(e, "radius", 0.5f);
				c.isTrigger = Bool(e, "isTrigger", false);
			}
			if (aNode.TryGetProperty("mesh", out e))
			{
				MeshCollider c = tGO.AddComponent<MeshCollider>();
				c.center = Vec(e, "center", Vector3.zero);
				c.size = Vec(e, "size", Vector3.one);
				c.sizeSet = true;
				c.isTrigger = Bool(e, "isTrigger", false);
			}
			if (aNode.TryGetProperty("renderer", out e) && e.ValueKind != JsonValueKind.False)
			{
				Renderer r = tGO.AddComponent<Renderer>();
				r.boundsCenter = Vec(e, "center", Vector3.zero);
				r.boundsSize = Vec(e, "size", Vector3.one);
			}
			if (aNode.TryGetProperty("rigidbody", out e))
			{
				Rigidbody b = tGO.AddComponent<Rigidbody>();
				b.mass = Num(e, "mass", 1f);
				b.useGravity = Bool(e, "useGravity", true);
				b.isKinematic = Bool(e, "isKinematic", false);
			}
			if (aNode.TryGetProperty("animations", out e))
			{
				Animation a = tGO.AddComponent<Animation>();
				foreach (JsonProperty p in e.EnumerateObject())
				{
					AnimationClip tClip = new AnimationClip(p.Name, p.Value.GetSingle());
					a.AddClip(tClip, p.Name);
					if (a.clip == null)
						a.clip = tClip;
				}
			}
			if (aNode.TryGetProperty("particles", out e))
				tGO.AddComponent<ParticleSystem>().duration = e.GetSingle();
			if (aNode.TryGetProperty("children", out e))
				foreach (JsonElement tChild in e.EnumerateArray())
					Build(tChild, "GameObject", t);
			if (aNode.TryGetProperty("active", out e) && !e.GetBoolean())
				tGO.SetActive(false);
			return tGO;
		}

		private static Vector3 Vec(JsonElement a)
		{
			return new Vector3(a[0].GetSingle(), a[1].GetSingle(), a[2].GetSingle());
		}

		// A member of an object, or the default (also when the part is just "true").
		private static Vector3 Vec(JsonElement aObj, string aKey, Vector3 aDefault)
		{
			JsonElement e;
			return aObj.ValueKind == JsonValueKind.Object && aObj.TryGetProperty(aKey, out e) ? Vec(e) : aDefault;
		}

		private static float Num(JsonElement aObj, string aKey, float aDefault)
		{
			JsonElement e;
			return aObj.ValueKind == JsonValueKind.Object && aObj.TryGetProperty(aKey, out e) ? e.GetSingle() : aDefault;
		}

		private static bool Bool(JsonElement aObj, string aKey, bool aDefault)
		{
			JsonElement e;
			return aObj.ValueKind == JsonValueKind.Object && aObj.TryGetProperty(aKey, out e) ? e.GetBoolean() : aDefault;
		}
	}
}
