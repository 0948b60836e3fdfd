/*
 * Destroys its object after endTime seconds of scaled game time, or at once when the component is
 * disabled.
 */
using UnityEngine;


public class DeleteAfterTime : MonoBehaviour
{
	public float endTime = 1.0f;
	
	private bool started = false;
	private float currentTime = 0.0f;
	
	private void Start()
	{
		started = true;
	}
	
	private void Update()
	{
		if(started)
		{
			currentTime += Time.deltaTime;
			
			if(currentTime >= endTime)
			{
				Destroy(this.gameObject);
			}
		}
	}
	
	private void OnDisable()
	{
		Destroy(this.gameObject);
	}
}
