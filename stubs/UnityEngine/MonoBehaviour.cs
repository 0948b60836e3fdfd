// Stand-in for the Unity engine (UnityEngine.MonoBehaviour): the base of the game's scripts, with coroutines.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool rtAwoken;       // Awake ran
		internal bool rtStarted;      // Start ran
		internal bool rtEnableSent;   // OnEnable sent and no OnDisable since

		public MonoBehaviour()
		{
		}

		// Runs to the first yield at once.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Runtime.StartCoroutine(this, routine);
		}

		// A private or public IEnumerator method of that name without parameters; a plain method of that name is
		// just called, as Unity does.
		public Coroutine StartCoroutine(string methodName)
		{
			MethodInfo method = Messages.FindCoroutine(GetType(), methodName);
			if (method == null)
			{
				MethodInfo plain = Messages.FindPlain(GetType(), methodName);
				if (plain == null)
					Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				else
					Messages.Invoke(this, plain, null);
				return null;
			}
			IEnumerator routine;
			try
			{
				routine = (IEnumerator)method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
			}
			catch (System.Exception e)
			{
				Runtime.LogException(e);
				return null;
			}
			return Runtime.StartCoroutine(this, routine);
		}

		public void StopAllCoroutines()
		{
			Runtime.StopCoroutines(this);
		}
	}
}
