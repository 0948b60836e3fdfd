// Stand-in for the Unity engine (UnityEngine.AddComponentMenu, ExecuteInEditMode, HideInInspector, RequireComponent): editor attributes that only hold their arguments.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName)
		{
			componentMenu = menuName;
		}

		public string componentMenu { get; private set; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		/// <summary>
		/// Only a single type is taken here; Unity's RequireComponent also accepts two or three
		/// types.
		/// </summary>
		public RequireComponent(Type requiredComponent)
		{
			this.requiredComponent = requiredComponent;
		}

		public Type requiredComponent { get; private set; }
	}
}
