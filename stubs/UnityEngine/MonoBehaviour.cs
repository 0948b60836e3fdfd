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

		// A private or public IEnumerator method of that name without parameters; a void method is not run.
		public Coroutine StartCoroutine(string methodName)
		{
			MethodInfo method = Messages.FindCoroutine(GetType(), methodName);
			if (method == null)
			{
				if (Messages.FindPlain(GetType(), methodName) == null)
					Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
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
