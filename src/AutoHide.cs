/*
 * Hides its game object time seconds after starting; a time of zero means two seconds.
 */
using UnityEngine;
using System.Collections;

public class AutoHide : MonoBehaviour {

public float time;

void Start () 
{
	if(time == 0)
	time = 2;
	StartCoroutine(Wait());
}

IEnumerator Wait()
{
	yield return new WaitForSeconds(time);
	gameObject.SetActive(false);
}

}
