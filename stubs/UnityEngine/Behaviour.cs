// Stand-in for the Unity engine (UnityEngine.Behaviour): a component that can be switched on and off.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		private bool pEnabled = true;

		// A disabled script gets no Update/LateUpdate/FixedUpdate (OnDisable/OnEnable on the change); its coroutines go on.
		public bool enabled
		{
			get { return pEnabled; }
			set
			{
				if (pEnabled == value)
					return;
				pEnabled = value;
				MonoBehaviour script = this as MonoBehaviour;
				if ((object)script != null)
					Runtime.Sync(script);
			}
		}
	}
}
