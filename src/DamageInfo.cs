/*
 * Carries one hit: amount, type, the struck collider's name, direction and world position, all set
 * by the constructor.
 */
using UnityEngine;

public class DamageInfo{
	public float damage;
	public string type;
	public string colliderName;
	public Vector3 direction;
	public Vector3 position;
	
	public DamageInfo(string aColliderName, float aDamage, string aType, Vector3 aDirection, Vector3 aPosition){
		colliderName = aColliderName;
		damage = aDamage;
		type = aType;
		direction = aDirection;
		position = aPosition;
	}
}
