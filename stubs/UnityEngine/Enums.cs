// Stand-in for the Unity engine (UnityEngine enums WrapMode, CameraClearFlags, FogMode, SendMessageOptions, Rigidbody*, CollisionDetectionMode, ForceMode): Unity's values.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Unity also defines Clamp (1) and PingPong (4), which this stub lacks.
	/// </summary>
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Loop = 2,
		ClampForever = 8
	}

	/// <summary>
	/// Unity's alias Color (2) is absent.
	/// </summary>
	public enum CameraClearFlags
	{
		Skybox = 1,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4
	}

	public enum FogMode
	{
		Linear = 1,
		Exponential = 2,
		ExponentialSquared = 3
	}

	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0,
		FreezePositionX = 2,
		FreezePositionY = 4,
		FreezePositionZ = 8,
		FreezeRotationX = 16,
		FreezeRotationY = 32,
		FreezeRotationZ = 64,
		FreezePosition = 14,
		FreezeRotation = 112,
		FreezeAll = 126
	}

	public enum RigidbodyInterpolation
	{
		None = 0,
		Interpolate = 1,
		Extrapolate = 2
	}

	public enum CollisionDetectionMode
	{
		Discrete = 0,
		Continuous = 1,
		ContinuousDynamic = 2
	}

	public enum ForceMode
	{
		Force = 0,
		Impulse = 1,
		VelocityChange = 2,
		Acceleration = 5
	}
}
