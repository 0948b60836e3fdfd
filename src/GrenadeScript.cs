/*
 * Makes a thrown egg explode on its first collision or when Explode is called directly. It spawns
 * an effect along the contact normal, damages each Enemy or Buildings collider within 30 units,
 * and then destroys itself.
 */
using UnityEngine;

public class GrenadeScript : MonoBehaviour
{

    void Awake()
    {
        // Continuous dynamic detection keeps a fast-moving grenade from passing through thin
        // colliders between physics steps.
        rigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
    }

	void OnCollisionEnter(Collision collision) 
    {
        if (collision.contacts.Length > 0)
        {
            Explode(collision.contacts[0].normal, collision.collider.name);
        }
        else
        {
            // With no contact points there is no surface normal, so the effect is oriented
            // straight up.
            Explode(Vector3.up, collision.collider.name);
        }
	}

    public void Explode(Vector3 aNormal, string aColliderName)
    {
        Scripts.levelScript.AddCameraShake(transform.position);
        GameObject lExplosionGFXGO = Loader.LoadGameObject("Shared", "Effects/ExplosionGrenade" + Random.Range(1, 4));
        lExplosionGFXGO.transform.position = transform.position;
        lExplosionGFXGO.transform.rotation = Quaternion.LookRotation(aNormal);
        Destroy(lExplosionGFXGO, 3);
        
        DamageInfo lDamageInfo = new DamageInfo(aColliderName, Data.Shared["Weapons"].d["EasterEgg"].d["Damage"].f, "Grenade", Vector3.up, transform.position);
        // Shift binds tighter than bitwise OR, so the mask is the Enemy bit combined with the
        // Buildings bit.
        Collider[] lHitColliders = Physics.OverlapSphere(transform.position, 30, 1 << LayerMask.NameToLayer("Enemy") | 1 << LayerMask.NameToLayer("Buildings"));
        
        foreach(Collider lHitCollider in lHitColliders)
        {
            // Each collider's damage starts from the egg's base damage.
            lDamageInfo.damage = Vector3.Distance(lHitCollider.transform.position, transform.position) * 0.1f * Data.Shared["Weapons"].d["EasterEgg"].d["Damage"].f;

            lHitCollider.SendMessageUpwards("Damage", lDamageInfo, SendMessageOptions.DontRequireReceiver);
            GameObject lHitFx = Loader.LoadGameObject("Shared", "Effects/BloodHit" + Random.Range(1, 5));
            lHitFx.transform.position = lHitCollider.transform.position;
            lHitFx.transform.rotation = Quaternion.LookRotation(-transform.up) * Quaternion.Euler(Random.Range(-30, 10), Random.Range(-80, 80), 0);
            lHitFx.transform.parent = lHitCollider.transform;
            // The effect's lifetime comes from the ParticleSystem on its first child, so the
            // prefab must have one there.
            Destroy(lHitFx, lHitFx.transform.GetChild(0).GetComponent<ParticleSystem>().duration);        
        }
        if (lHitColliders.Length > 0)
        {
            Scripts.audioManager.PlaySFX("Impacts/ImpactFlesh" + Random.Range(1, 4), lHitColliders[0].gameObject);
        }
        Scripts.audioManager.PlaySFX("Weapons/EasterEggExplosion",  0.6f);
        Destroy(gameObject);
    }
}
