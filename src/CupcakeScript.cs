/*
 * Makes a destructible pickup. Damage adds to an accumulator, and the next Update with any damage
 * plays a random voice line and sound, flings gib pieces in random directions, records the pickup
 * and removes the object with its shadow and map icon. Talk keeps one shared voice source at a
 * time.
 */
using UnityEngine;

public class CupCakeScript : MonoBehaviour
{
	private static AudioSource currentPlayingSound = null;
	
	public static void Talk(string aSoundName, bool anOverrideSound)
	{
		// Without override, a voice already playing blocks the new one; with override, the old
		// source is destroyed first.
		if(!anOverrideSound && currentPlayingSound != null) return;
		
		if(currentPlayingSound != null)
			Destroy(currentPlayingSound);
		
		currentPlayingSound = Scripts.audioManager.PlaySFX(aSoundName);
	}
	
	private float pAccumulatedDamage = 0.0f;
	private bool pIsDestroyed = false;
	
	private void Start()
	{
		KGFUtility.SetLayerRecursively(this.gameObject, GameData.buildingsLayer);
	}
	
	private void Update()
	{
		// Any positive damage triggers this. pIsDestroyed keeps it from running again before the
		// deferred Destroy takes effect.
		if(pAccumulatedDamage > 0.0f && !pIsDestroyed)
		{
			int lSoundID = Random.Range(1, 7);
			// IDs 1 to 6, padded to two digits, so 4 gives "CupcakeDeath04".
			string lSoundName = "Cupcake/CupcakeDeath" + ((lSoundID <= 9) ? "0" : string.Empty) + lSoundID;
			
			CupCakeScript.Talk(lSoundName, true);
			Scripts.audioManager.PlaySFX("Misc/CupCakeDeath" + Random.Range(1, 3));
			
			GameObject gibs = Loader.LoadGameObject("Shared", "Characters/CupCakeGibs_Prefab");
			
			KGFUtility.SetLayerRecursively(gibs, GameData.gibsLayer);
			
			gibs.transform.position = transform.position + (Vector3.up);
			gibs.transform.rotation = transform.rotation;
	
			foreach(Transform part in gibs.transform)
			{
				part.gameObject.layer = GameData.gibsLayer;
				
				part.rigidbody.velocity = Random.onUnitSphere * 20.0f;
				part.rigidbody.angularVelocity = Random.onUnitSphere * Random.Range(5.0f, 15.0f);
				part.rigidbody.angularDrag = 0.7f;
				part.rigidbody.drag = 0.7f;
				part.rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
				
				part.localScale = new Vector3(1.5f, 1.5f, 1.5f);
			}
			
			// Horde levels do not record the pickup.
			if(!GameData.hordeLevel)
				GameData.player.obtainedPickUps.Add(this.gameObject.name);
			
			Scripts.interfaceScript.DestroyMapIcon(this.gameObject);
			
			Destroy(GameObject.Find(this.gameObject.name + "Shadow"));
			Destroy(this.gameObject);
			// Gibs remove themselves three seconds later.
			Destroy(gibs, 3.0f);
			
			pIsDestroyed = true;
		}
	}
	
	private void Damage(DamageInfo aDamageInfo)
	{
		// Only accumulates; the destruction happens in Update.
		pAccumulatedDamage += aDamageInfo.damage;
	}
}
