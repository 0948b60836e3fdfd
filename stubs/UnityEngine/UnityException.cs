// Stand-in for the Unity engine (UnityEngine.UnityException): the engine's exception type.
using System;

namespace UnityEngine
{
	public class UnityException : SystemException
	{
		public UnityException(string message) : base(message)
		{
		}
	}
}
