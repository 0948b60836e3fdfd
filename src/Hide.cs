/*
 * HideMe deactivates its game object; because it is private, other classes cannot call it
 * directly.
 */
using UnityEngine;

public class Hide : MonoBehaviour {

	void HideMe()
	{
		gameObject.SetActive(false);
	}
}
