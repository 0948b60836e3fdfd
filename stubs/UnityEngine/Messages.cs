// Stand-in for the Unity engine: messages by name (Awake, Update, SendMessage...) found by reflection, private and inherited ones too.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	// Look-ups are cached per class.
	internal static class Messages
	{
		private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		private static readonly Dictionary<(Type, string), MethodInfo> pPlain = new Dictionary<(Type, string), MethodInfo>();
		private static readonly Dictionary<(Type, string), MethodInfo> pCoroutines = new Dictionary<(Type, string), MethodInfo>();
		private static readonly Dictionary<(Type, string, Type), MethodInfo> pWithArgument = new Dictionary<(Type, string, Type), MethodInfo>();

		// The most derived method of that name without parameters, from the script class up to MonoBehaviour.
		internal static MethodInfo FindPlain(Type type, string name)
		{
			MethodInfo found;
			if (pPlain.TryGetValue((type, name), out found))
				return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				found = t.GetMethod(name, Declared, null, Type.EmptyTypes, null);
			pPlain[(type, name)] = found;
			return found;
		}

		internal static MethodInfo FindCoroutine(Type type, string name)
		{
			MethodInfo found;
			if (pCoroutines.TryGetValue((type, name), out found))
				return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				MethodInfo m = t.GetMethod(name, Declared, null, Type.EmptyTypes, null);
				if (m != null && typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
					found = m;
			}
			pCoroutines[(type, name)] = found;
			return found;
		}

		// The overload that fits the argument: one parameter that takes it (the exact type first), else none.
		// Without an argument, a method without parameters first, else one taking a reference.
		internal static MethodInfo FindFor(Type type, string name, object value, bool hasValue)
		{
			Type valueType = hasValue && value != null ? value.GetType() : null;
			var key = (type, name, hasValue ? (valueType ?? typeof(void)) : null);
			MethodInfo found;
			if (pWithArgument.TryGetValue(key, out found))
				return found;
			int bestScore = 0;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(Declared))
				{
					if (m.Name != name || m.IsGenericMethodDefinition)
						continue;
					int score = Score(m.GetParameters(), valueType, hasValue);
					if (score > bestScore)   // ties go to the most derived class, met first
					{
						bestScore = score;
						found = m;
					}
				}
			}
			pWithArgument[key] = found;
			return found;
		}

		private static int Score(ParameterInfo[] parameters, Type valueType, bool hasValue)
		{
			if (parameters.Length == 0)
				return hasValue ? 1 : 3;
			if (parameters.Length != 1)
				return 0;
			Type p = parameters[0].ParameterType;
			if (valueType == null)
				return p.IsValueType ? 0 : 2;
			if (p == valueType)
				return 3;
			return p.IsAssignableFrom(valueType) ? 2 : 0;
		}

		// A Unity message (Awake, Update, OnDisable...) on one script; an IEnumerator one starts as a coroutine.
		internal static void Call(MonoBehaviour target, string name)
		{
			MethodInfo m = FindPlain(target.GetType(), name);
			if (m != null)
				Invoke(target, m, null);
		}

		internal static bool Invoke(MonoBehaviour target, MethodInfo m, object[] args)
		{
			object result;
			try
			{
				result = m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
			}
			catch (Exception e)
			{
				Runtime.LogException(e);
				return false;
			}
			IEnumerator routine = result as IEnumerator;
			if (routine != null)
				Runtime.StartCoroutine(target, routine);
			return true;
		}

		// SendMessage (direction 0), SendMessageUpwards (1: the object and its ancestors),
		// BroadcastMessage (-1: the object and its descendants). Every script on a reached, active object with a
		// fitting method gets it, enabled or not.
		internal static void Send(GameObject go, string methodName, object value, bool hasValue, SendMessageOptions options, int direction)
		{
			List<GameObject> targets = new List<GameObject>();
			if (direction < 0)
				targets.AddRange(Runtime.Subtree(go));
			else if (direction > 0)
				for (Transform t = go.pTransform; t != null; t = t.parentT)
					targets.Add(t.owner);
			else
				targets.Add(go);

			bool received = false;
			object[] args = null;
			foreach (GameObject target in targets)
			{
				if (target.destroyed || !target.activeInHierarchy)
					continue;
				foreach (Component c in target.components.ToArray())
				{
					MonoBehaviour script = c as MonoBehaviour;
					if ((object)script == null || script.destroyed)
						continue;
					MethodInfo m = FindFor(script.GetType(), methodName, value, hasValue);
					if (m == null)
						continue;
					received = true;
					if (m.GetParameters().Length == 0)
						Invoke(script, m, null);
					else
						Invoke(script, m, args ?? (args = new object[] { value }));
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
	}
}
