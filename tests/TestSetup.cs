using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;
using Xunit.Sdk;

// The engine stand-in and the game keep static state, so tests run one at a time, and each starts as a
// fresh start of the program would: an empty engine, and the game's static flags, numbers, strings and
// unset references at their first values.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: FreshStart]

public class FreshStartAttribute : BeforeAfterTestAttribute
{
	private static List<KeyValuePair<FieldInfo, object>> pFirstValues;

	public override void Before(MethodInfo aTest)
	{
		Runtime.Reset();
		if (pFirstValues == null)
		{
			pFirstValues = new List<KeyValuePair<FieldInfo, object>>();
			foreach (Type tType in typeof(GameData).Assembly.GetTypes())
			{
				if (tType.ContainsGenericParameters)
					continue;
				RuntimeHelpers.RunClassConstructor(tType.TypeHandle);
				foreach (FieldInfo tField in tType.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				{
					object tValue = tField.GetValue(null);
					if (!tField.IsLiteral && !tField.IsInitOnly && (tValue == null || tValue is string || tField.FieldType.IsValueType))
						pFirstValues.Add(new KeyValuePair<FieldInfo, object>(tField, tValue));
				}
			}
		}
		foreach (KeyValuePair<FieldInfo, object> tFirst in pFirstValues)
			tFirst.Key.SetValue(null, tFirst.Value);
		Data.Reset();
	}
}
