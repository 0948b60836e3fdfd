// Stand-in for KGF, the Kolmich Game Framework (KGFUtility): helpers on game objects and collections.
using System.Collections.Generic;
using UnityEngine;

public static class KGFUtility
{
	// Puts the object and everything below it on the layer.
	public static void SetLayerRecursively(this GameObject theGameObject, int theLayer)
	{
		if (theGameObject == null)
			return;

		theGameObject.layer = theLayer;
		Transform tTransform = theGameObject.transform;
		for (int i = 0; i < tTransform.GetChildCount(); i++)
			SetLayerRecursively(tTransform.GetChild(i).gameObject, theLayer);
	}

	// Sets the active state of every object below this one (not of the object itself).
	public static void SetChildrenActiveRecursively(GameObject theGameObject, bool theActive)
	{
		if (theGameObject == null)
			return;

		Transform tTransform = theGameObject.transform;
		for (int i = 0; i < tTransform.GetChildCount(); i++)
		{
			GameObject tChild = tTransform.GetChild(i).gameObject;
			tChild.SetActive(theActive);
			SetChildrenActiveRecursively(tChild, theActive);
		}
	}

	public static List<T> ToDynList<T>(this IEnumerable<T> theEnumerable)
	{
		return new List<T>(theEnumerable);
	}
}
