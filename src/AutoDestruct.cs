/*
 * Destroys its own game object two seconds after it starts.
 */
using UnityEngine;

public class AutoDestruct : MonoBehaviour {

	// Use this for initialization
	void Start () 
	{
		GameObject.Destroy(gameObject, 2);
	}
}
