/*
 * Lets other code or UI events destroy this object now or five seconds later.
 */
using UnityEngine;

public class Destroy : MonoBehaviour {

	public void DestroyMe()
	{
		GameObject.Destroy(gameObject);
	}
	
	public void DestroyMeDelayed()
	{
		GameObject.Destroy(gameObject,5);
	}
}
