// Stand-in for the Unity engine (UnityEngine.Animator): only named by the game (removed from level prefabs), so empty.
namespace UnityEngine
{
	public class Animator : Behaviour { }
}
