// Stand-in for the Unity engine: the runtime itself (frame loop, object lifetime, scenes) and the host's and tests' handle on it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Runtime
	{
		public const float FrameTime = 0.02f;   // one frame, in real (unscaled) seconds

		public static string BundlesPath;
		public static string ResourcesPath = DefaultResourcesPath;
		public static List<string> Log = new List<string>();

		private const double Eps = 1e-6;

		// Every live GameObject (scene objects and asset templates) and script, in creation order.
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static GameObject constructingOwner;   // read by Component's constructor during AddComponent

		internal static int frameCount;
		internal static double scaledTime;
		internal static double realTime;
		internal static float frameDelta = FrameTime;
		internal static bool inFixedStep;
		private static double pFixedAccumulator;

		private struct PendingDestroy
		{
			public Object target;
			public double due;
		}

		private static List<PendingDestroy> pPending = new List<PendingDestroy>();
		private static Dictionary<string, Action> pScenes = new Dictionary<string, Action>();
		private static string pPendingLevel;

		private static string DefaultResourcesPath
		{
			get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
		}

		// ---------------------------------------------------------------- host and tests

		// A fresh engine: every object gone (no messages), no scenes, time and input cleared, Random seed 0, empty log.
		public static void Reset()
		{
			foreach (GameObject go in objects)
			{
				go.destroyed = true;
				foreach (Component c in go.components)
					c.destroyed = true;
			}
			objects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			pPending.Clear();
			pScenes.Clear();
			pPendingLevel = null;
			constructingOwner = null;

			frameCount = 0;
			scaledTime = 0;
			realTime = 0;
			pFixedAccumulator = 0;
			inFixedStep = false;
			Time.timeScale = 1f;
			Time.fixedDeltaTime = 0.02f;
			frameDelta = FrameTime;

			Input.ResetAll();
			Random.seed = 0;
			Screen.ResetSettings();
			Application.ResetSettings();
			Physics.Reset();
			Log.Clear();
			BundlesPath = null;
			ResourcesPath = DefaultResourcesPath;
		}

		public static void RegisterScene(string name, Action build)
		{
			pScenes[name] = build;
		}

		// At once: every scene object not kept by DontDestroyOnLoad goes (OnDisable, OnDestroy), then the builder runs.
		public static void LoadScene(string name)
		{
			Action build;
			if (name == null || !pScenes.TryGetValue(name, out build))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been registered");
				return;
			}
			pPendingLevel = null;
			foreach (GameObject go in objects.ToArray())
			{
				if (!go.destroyed && go.pTransform.parentT == null && !go.isTemplate && !go.keepOnLoad)
					DestroyNow(go);
			}
			Compact();
			if (build != null)
				build();
		}

		// Whether the scene holds an object of that name, shown or hidden (not an asset template).
		public static bool InScene(string name)
		{
			foreach (GameObject go in objects)
			{
				Transform t = go.pTransform;
				while (t.parentT != null)
					t = t.parentT;
				if (!go.destroyed && go.objectName == name && !t.owner.isTemplate)
					return true;
			}
			return false;
		}

		// One frame.
		public static void Step()
		{
			frameCount++;
			realTime += FrameTime;
			frameDelta = FrameTime * Time.timeScale;
			double scaledStep = (double)FrameTime * Time.timeScale;
			scaledTime += scaledStep;

			Input.Latch();
			StartPass();

			pFixedAccumulator += scaledStep;
			float fixedStep = Time.fixedDeltaTime;
			int fixedSteps = 0;
			while (fixedStep > 0f && pFixedAccumulator >= fixedStep - Eps)
			{
				pFixedAccumulator -= fixedStep;
				inFixedStep = true;
				UpdatePass("FixedUpdate");
				Guard(() => Physics.Simulate(fixedStep));
				inFixedStep = false;
				if (++fixedSteps >= 50)
				{
					pFixedAccumulator = 0;
					break;
				}
			}

			// Scripts added or enabled since the first pass (by physics messages, say) start before their Update.
			StartPass();
			UpdatePass("Update");
			CoroutinePass();
			UpdatePass("LateUpdate");
			float dt = frameDelta;
			Guard(() => Animation.AdvanceAll(dt));
			Guard(() => AudioSource.AdvanceAll(dt));

			ProcessDestroys();
			Compact();

			if (pPendingLevel != null)
			{
				string level = pPendingLevel;
				pPendingLevel = null;
				LoadScene(level);
			}
		}

		public static void Run(int frames)
		{
			for (int i = 0; i < frames; i++)
				Step();
		}

		// Frames for that many seconds of real time.
		public static void RunSeconds(float seconds)
		{
			Run((int)Math.Ceiling(seconds / FrameTime - 1e-4));
		}

		// Live components of type T on scene objects that are active in the hierarchy (enabled or not).
		internal static List<T> FindAll<T>() where T : Component
		{
			List<T> list = new List<T>();
			foreach (GameObject go in objects)
			{
				if (!IsLive(go))
					continue;
				foreach (Component c in go.components)
				{
					T t = c as T;
					if ((object)t != null && !c.destroyed)
						list.Add(t);
				}
			}
			return list;
		}

		// ---------------------------------------------------------------- log

		internal static void WriteLog(string line)
		{
			Console.WriteLine(line);
			Log.Add(line);
		}

		// Class, message and the first stack line.
		internal static void LogException(Exception e)
		{
			string where = "";
			if (e.StackTrace != null)
			{
				string[] lines = e.StackTrace.Split('\n');
				if (lines.Length > 0)
					where = " " + lines[0].Trim();
			}
			Debug.LogError(e.GetType().Name + ": " + e.Message + where);
		}

		private static void Guard(Action action)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				LogException(e);
			}
		}

		// ---------------------------------------------------------------- frame phases

		// Start once, before the first Update, for enabled scripts on active scene objects. Scripts that
		// the Starts themselves add or enable wait for the next round, after those already waiting.
		private static void StartPass()
		{
			for (int round = 0; round < 10; round++)
			{
				List<MonoBehaviour> waiting = behaviours.FindAll(b => !b.destroyed && !b.rtStarted && b.rtAwoken && b.enabled && IsLive(b.owner));
				if (waiting.Count == 0)
					break;
				foreach (MonoBehaviour b in waiting)
				{
					if (b.destroyed || b.rtStarted || !b.enabled || !IsLive(b.owner))
						continue;
					b.rtStarted = true;
					Messages.Call(b, "Start");
				}
			}
		}

		private static void UpdatePass(string message)
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
			{
				if (b.destroyed || !b.rtStarted || !b.enabled || !IsLive(b.owner))
					continue;
				Messages.Call(b, message);
			}
		}

		private static void CoroutinePass()
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done)
					continue;
				if (co.owner.destroyed || !IsLive(co.owner.owner))
				{
					co.done = true;
					continue;
				}
				if (frameCount < co.resumeFrame)
					continue;
				if (co.resumeAt >= 0 && scaledTime + Eps < co.resumeAt)
					continue;
				if (co.waitFor != null && !co.waitFor.done)
					continue;
				Advance(co);
			}
			coroutines.RemoveAll(c => c.done);
		}

		// ---------------------------------------------------------------- coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null)
			{
				Debug.LogError("Coroutine couldn't be started: the routine is null");
				return null;
			}
			if (!IsLive(owner.owner))
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine();
			co.owner = owner;
			co.routine = routine;
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		// Runs to the next yield and notes what it waits for: WaitForSeconds (scaled time), a coroutine, or the next frame.
		private static void Advance(Coroutine co)
		{
			bool more;
			try
			{
				more = co.routine.MoveNext();
			}
			catch (Exception e)
			{
				co.done = true;
				LogException(e);
				return;
			}
			if (!more)
			{
				co.done = true;
				return;
			}
			object yielded = co.routine.Current;
			co.resumeFrame = frameCount + 1;
			co.resumeAt = -1;
			co.waitFor = null;
			WaitForSeconds wait = yielded as WaitForSeconds;
			if (wait != null)
				co.resumeAt = scaledTime + wait.seconds;
			else if (yielded is Coroutine)
				co.waitFor = (Coroutine)yielded;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine co in coroutines)
				if (ReferenceEquals(co.owner, owner))
					co.done = true;
		}

		// ---------------------------------------------------------------- object model

		internal static void RegisterObject(GameObject go)
		{
			objects.Add(go);
		}

		// Active in the hierarchy, in the scene (not under an asset template) and not being destroyed.
		internal static bool IsLive(GameObject go)
		{
			if ((object)go == null || go.destroyed || go.destroying)
				return false;
			for (Transform t = go.pTransform; ; t = t.parentT)
			{
				if (!t.owner.pActiveSelf)
					return false;
				if (t.parentT == null)
					return !t.owner.isTemplate;
			}
		}

		// The object and everything below it, depth first, in child order.
		internal static List<GameObject> Subtree(GameObject root)
		{
			List<GameObject> list = new List<GameObject>();
			AddSubtree(root.pTransform, list);
			return list;
		}

		private static void AddSubtree(Transform t, List<GameObject> list)
		{
			if (t.owner.destroyed)
				return;
			list.Add(t.owner);
			foreach (Transform child in t.children)
				AddSubtree(child, list);
		}

		// Brings a script in line with its object: Awake the first time it is live, then OnEnable/OnDisable as
		// "live and enabled" changes; an object that stops being live stops its coroutines.
		internal static void Sync(MonoBehaviour b)
		{
			if (b.destroyed)
				return;
			bool live = IsLive(b.owner);
			if (live && !b.rtAwoken)
			{
				b.rtAwoken = true;
				Messages.Call(b, "Awake");
				if (b.destroyed)
					return;
				live = IsLive(b.owner);
			}
			bool on = live && b.enabled;
			if (on && !b.rtEnableSent)
			{
				b.rtEnableSent = true;
				Messages.Call(b, "OnEnable");
			}
			else if (!on && b.rtEnableSent)
			{
				b.rtEnableSent = false;
				Messages.Call(b, "OnDisable");
			}
			if (!live)
				StopCoroutines(b);
		}

		internal static void SyncTree(GameObject root)
		{
			if ((object)root == null || root.destroyed)
				return;
			foreach (GameObject go in Subtree(root))
				foreach (Component c in go.components.ToArray())
				{
					MonoBehaviour b = c as MonoBehaviour;
					if ((object)b != null)
						Sync(b);
				}
		}

		// Runs the parameterless constructor; Awake at once when the object is live.
		internal static Component AddComponent(GameObject go, Type type)
		{
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
			{
				Debug.LogError("AddComponent asked for a type that is not a component: " + type);
				return null;
			}
			if (type == typeof(Transform))
				return go.pTransform;
			foreach (RequireComponent need in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				Type needed = need.requiredComponent;
				if (needed != null && !needed.IsAbstract && go.FindComponent(needed) == null)
					AddComponent(go, needed);
			}
			Component c;
			GameObject saved = constructingOwner;
			constructingOwner = go;
			try
			{
				c = (Component)Activator.CreateInstance(type, true);
			}
			catch (TargetInvocationException e)
			{
				LogException(e.InnerException ?? e);
				return null;
			}
			finally
			{
				constructingOwner = saved;
			}
			c.owner = go;
			go.components.Add(c);
			MonoBehaviour b = c as MonoBehaviour;
			if ((object)b != null)
			{
				behaviours.Add(b);
				Sync(b);
			}
			return c;
		}

		// Placeholders answer GetComponent for these parts (compared by type name) by adding a blank one.
		private static readonly HashSet<string> pBlankParts = new HashSet<string> {
			"Animation", "Renderer", "MeshRenderer", "SkinnedMeshRenderer", "ParticleSystem", "AudioSource", "Camera", "Projector", "Light" };

		internal static Type BlankPartType(Type asked)
		{
			if (asked == null || !pBlankParts.Contains(asked.Name) || !typeof(Component).IsAssignableFrom(asked))
				return null;
			if (!asked.IsAbstract)
				return asked;
			foreach (string name in new[] { "MeshRenderer", "SkinnedMeshRenderer" })
			{
				Type concrete = asked.Assembly.GetType("UnityEngine." + name);
				if (concrete != null && !concrete.IsAbstract && asked.IsAssignableFrom(concrete))
					return concrete;
			}
			return null;
		}

		// A blank placeholder child (no parts), on the parent's layer, at the parent's origin.
		internal static Transform MakeBlankChild(Transform parent, string name)
		{
			GameObject go = new GameObject(name);
			go.placeholder = true;
			go.layer = parent.owner.layer;
			go.pTransform.SetParent(parent, false);
			return go.pTransform;
		}

		// ---------------------------------------------------------------- destroying

		internal static void ScheduleDestroy(Object target, float delay)
		{
			if (Object.IsNull(target))
				return;
			PendingDestroy p;
			p.target = target;
			p.due = scaledTime + Math.Max(0f, delay);
			pPending.Add(p);
		}

		// End of frame: everything whose time has come (and whatever their OnDestroy asks for).
		private static void ProcessDestroys()
		{
			for (int round = 0; round < 10 && pPending.Count > 0; round++)
			{
				List<Object> due = new List<Object>();
				pPending.RemoveAll(p =>
				{
					if (Object.IsNull(p.target))
						return true;
					if (p.due > scaledTime + Eps)
						return false;
					due.Add(p.target);
					return true;
				});
				if (due.Count == 0)
					break;
				foreach (Object target in due)
					DestroyNow(target);
			}
		}

		internal static void DestroyNow(Object target)
		{
			if (Object.IsNull(target))
				return;
			GameObject go = target as GameObject;
			if ((object)go != null)
			{
				DestroyGameObject(go);
				return;
			}
			Component c = target as Component;
			if ((object)c != null)
			{
				DestroyComponent(c);
				return;
			}
			target.destroyed = true;
		}

		// OnDisable for every script below that was active and enabled, then OnDestroy for those that woke.
		private static void DestroyGameObject(GameObject root)
		{
			if (root.destroying)
				return;
			List<GameObject> tree = Subtree(root);
			foreach (GameObject go in tree)
				go.destroying = true;
			foreach (GameObject go in tree)
				foreach (Component c in go.components.ToArray())
				{
					MonoBehaviour b = c as MonoBehaviour;
					if ((object)b != null)
						Sync(b);
				}
			foreach (GameObject go in tree)
				foreach (Component c in go.components.ToArray())
				{
					MonoBehaviour b = c as MonoBehaviour;
					if ((object)b != null && b.rtAwoken && !b.destroyed)
						Messages.Call(b, "OnDestroy");
				}
			foreach (GameObject go in tree)
			{
				go.destroyed = true;
				foreach (Component c in go.components)
				{
					c.destroyed = true;
					MonoBehaviour b = c as MonoBehaviour;
					if ((object)b != null)
						StopCoroutines(b);
				}
			}
			Transform parent = root.pTransform.parentT;
			if (parent != null)
				parent.children.Remove(root.pTransform);
		}

		private static void DestroyComponent(Component c)
		{
			if (c is Transform)
			{
				Debug.LogError("Can't destroy Transform component of '" + c.name + "'. Destroy the GameObject instead.");
				return;
			}
			MonoBehaviour b = c as MonoBehaviour;
			if ((object)b != null)
			{
				if (b.rtEnableSent)
				{
					b.rtEnableSent = false;
					Messages.Call(b, "OnDisable");
				}
				StopCoroutines(b);
				if (b.rtAwoken && !b.destroyed)
					Messages.Call(b, "OnDestroy");
			}
			if ((object)c.owner != null)
				c.owner.components.Remove(c);
			c.destroyed = true;
		}

		// Drops destroyed entries from the registries.
		private static void Compact()
		{
			objects.RemoveAll(go => go.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
		}

		// ---------------------------------------------------------------- levels

		internal static void RequestLevel(string name)
		{
			pPendingLevel = name;
		}

		// ---------------------------------------------------------------- Instantiate

		// A GameObject (or a component's GameObject) is copied with its components and children: each component by
		// MemberwiseClone, references into the copied hierarchy moved to the copies, then CopiedFrom. The copy is a
		// scene object named "Name(Clone)"; its scripts get Awake. Other objects are copied shallowly.
		internal static Object Clone(Object original, bool placed, Vector3 position, Quaternion rotation)
		{
			if (Object.IsNull(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject;
			if ((object)source == null && original is Component)
				source = ((Component)original).owner;
			if ((object)source == null)
			{
				Object copy = original.ShallowCopy();
				copy.objectName = original.objectName + "(Clone)";
				return copy;
			}

			var goMap = new Dictionary<GameObject, GameObject>(ReferenceEqualityComparer.Instance);
			var compMap = new Dictionary<Component, Component>(ReferenceEqualityComparer.Instance);
			List<Component> order = new List<Component>();
			GameObject root = CopyTree(source, null, goMap, compMap, order);

			foreach (Component copy in order)
				Remap(copy, goMap, compMap);
			foreach (KeyValuePair<Component, Component> pair in compMap)
			{
				try
				{
					pair.Value.CopiedFrom(pair.Key);
				}
				catch (Exception e)
				{
					LogException(e);
				}
			}

			root.objectName = source.objectName + "(Clone)";
			Transform rt = root.pTransform;
			rt.localPos = placed ? position : source.pTransform.position;
			rt.localRot = placed ? rotation : source.pTransform.rotation;
			rt.localScl = source.pTransform.LossyScale();

			foreach (Component copy in order)
			{
				MonoBehaviour b = copy as MonoBehaviour;
				if ((object)b != null)
					behaviours.Add(b);
			}
			SyncTree(root);

			if (original is Component)
				return compMap[(Component)original];
			return root;
		}

		private static GameObject CopyTree(GameObject source, Transform parent, Dictionary<GameObject, GameObject> goMap,
			Dictionary<Component, Component> compMap, List<Component> order)
		{
			GameObject go = (GameObject)source.ShallowCopy();
			go.components = new List<Component>();
			go.isTemplate = false;
			go.keepOnLoad = false;
			go.destroying = false;
			goMap[source] = go;
			objects.Add(go);
			foreach (Component c in source.components)
			{
				if (c.destroyed)
					continue;
				Component copy = (Component)c.ShallowCopy();
				copy.owner = go;
				MonoBehaviour b = copy as MonoBehaviour;
				if ((object)b != null)
				{
					b.rtAwoken = false;
					b.rtStarted = false;
					b.rtEnableSent = false;
				}
				Transform t = copy as Transform;
				if ((object)t != null)
				{
					t.children = new List<Transform>();
					t.parentT = parent;
					if (parent != null)
						parent.children.Add(t);
					go.pTransform = t;
				}
				go.components.Add(copy);
				compMap[c] = copy;
				order.Add(copy);
			}
			foreach (Transform child in source.pTransform.children)
				if (!child.owner.destroyed)
					CopyTree(child.owner, go.pTransform, goMap, compMap, order);
			return go;
		}

		private static readonly Dictionary<Type, FieldInfo[]> pReferenceFields = new Dictionary<Type, FieldInfo[]>();

		// Fields declared below Component/Behaviour/MonoBehaviour (not Transform's own) that hold engine objects,
		// arrays of them or lists of them.
		private static FieldInfo[] ReferenceFields(Type type)
		{
			FieldInfo[] fields;
			if (pReferenceFields.TryGetValue(type, out fields))
				return fields;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component)
				&& t != typeof(Transform) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					Type ft = f.FieldType;
					if (typeof(Object).IsAssignableFrom(ft)
						|| (ft.IsArray && typeof(Object).IsAssignableFrom(ft.GetElementType()))
						|| (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && typeof(Object).IsAssignableFrom(ft.GetGenericArguments()[0])))
						list.Add(f);
				}
			}
			fields = list.ToArray();
			pReferenceFields[type] = fields;
			return fields;
		}

		private static void Remap(Component copy, Dictionary<GameObject, GameObject> goMap, Dictionary<Component, Component> compMap)
		{
			foreach (FieldInfo f in ReferenceFields(copy.GetType()))
			{
				object value = f.GetValue(copy);
				if (value == null)
					continue;
				Array array = value as Array;
				IList list = value as IList;
				if (array != null)
				{
					Array fresh = (Array)array.Clone();
					for (int i = 0; i < fresh.Length; i++)
						fresh.SetValue(MapReference(fresh.GetValue(i), goMap, compMap), i);
					f.SetValue(copy, fresh);
				}
				else if (list != null)
				{
					IList fresh = (IList)Activator.CreateInstance(value.GetType());
					foreach (object item in list)
						fresh.Add(MapReference(item, goMap, compMap));
					f.SetValue(copy, fresh);
				}
				else
				{
					f.SetValue(copy, MapReference(value, goMap, compMap));
				}
			}
		}

		private static object MapReference(object value, Dictionary<GameObject, GameObject> goMap, Dictionary<Component, Component> compMap)
		{
			GameObject go = value as GameObject;
			GameObject mappedGo;
			if ((object)go != null && goMap.TryGetValue(go, out mappedGo))
				return mappedGo;
			Component c = value as Component;
			Component mappedC;
			if ((object)c != null && compMap.TryGetValue(c, out mappedC))
				return mappedC;
			return value;
		}
	}
}
