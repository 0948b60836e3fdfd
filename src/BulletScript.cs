/*
 * Moves a bullet by casting a ray each frame over the distance it will cover, and acts on the
 * first collider hit. Initialization must run before Start, because Start reads the lifetime and
 * direction it sets. On a hit, the bullet sends a Damage message up the hit object, destroys
 * itself and updates the kill cam. It then spawns a bullet hole and/or an impact effect chosen by
 * the hit object's layer, its ground type and the lightmap brightness. With no hit, it advances
 * along the ray and becomes visible after 4 units.
 */
using UnityEngine;

public class BulletScript : MonoBehaviour{
    /// <summary>
    /// Enemy followed by the kill cam, if any; hits on anything else turn the kill cam off.
    /// </summary>
    public EnemyScript killCamEnemy;

    #region Private variables

    /// <summary>
    /// Direction stays as given by Initialization; the origin is refreshed every Update before
    /// casting.
    /// </summary>
    private Ray pRay;
    private RaycastHit pRayHit;
    private float pSpeed;
    private float pDistanceTravelled;
    private float pDamage;
    private float pLifetime;
    private string pBulletType = string.Empty;

    #endregion

    /// <summary>
    /// Sets up the bullet's type, starting ray, speed, damage and lifetime.
    /// </summary>
    public void Initialization(string aBulletType, Vector3 aDirection, float aSpeed, float aDamage, float aLifetime){
        pBulletType = aBulletType;
        pRay.origin = transform.position;
        pRay.direction = aDirection;
        pSpeed = aSpeed;
        pDamage = aDamage;
        pLifetime = aLifetime;
    }

    void Start(){
        renderer.enabled = false;
        gameObject.layer = LayerMask.NameToLayer("Bullet");

        // A lifetime of 0, the default when Initialization was not called, destroys the bullet at
        // the end of this frame.
        Destroy(gameObject, pLifetime);

        // Points the object's forward axis back along the flight line, then pitches it 90 degrees
        // to line the model up.
        transform.LookAt(transform.position - pRay.direction);
        transform.Rotate(90f, 0f, 0f);
    }

    void Update(){
        if(Data.pause)
            return;

        // Distance per frame, not per second: speed 5 at time scale 0.5 moves 2.5 units each
        // frame.
        float movement = pSpeed * Time.timeScale;

        // Before the first move, the ray starts 0.7 units behind the bullet, and the cast below is
        // 0.7 longer. For speed 5, the first cast covers 5.7 units from 0.7 back, which catches
        // targets right at the spawn point.
        if(pDistanceTravelled < 0.01f){
            pRay.origin = transform.position - pRay.direction*0.7f;
        }else{
            pRay.origin = transform.position;
        }


        if(killCamEnemy != null){
            // Compares squared distances to avoid a square root; with StopKillCamDist 3, it
            // triggers inside 9 squared units.
            if((transform.position - killCamEnemy.transform.position).sqrMagnitude < (Data.Shared["KillCam"].d["StopKillCamDist"].i * Data.Shared["KillCam"].d["StopKillCamDist"].i)){
                Scripts.levelScript.KillCamToKillShot();
            }
        }

        // The mask excludes the Player, Trigger and InvisibleWall layers, so bullets pass through
        // them.
        if(Physics.Raycast(pRay, out pRayHit, movement+(pDistanceTravelled < 0.01f ? 0.7f : 0.0f), ~((1 << LayerMask.NameToLayer("Player")) | (1 << LayerMask.NameToLayer("Trigger")) | (1 << LayerMask.NameToLayer("InvisibleWall"))))){
            // Destroy is deferred to the end of the frame, so the rest of this block still runs
            // with the hit data.
            DamageInfo damageInfo = new DamageInfo(pRayHit.collider.name, pDamage, pBulletType, pRay.direction, pRayHit.point);
            pRayHit.collider.SendMessageUpwards("Damage", damageInfo, SendMessageOptions.DontRequireReceiver);
            Destroy(gameObject);

            // If the hit object is not part of the enemy tracked by the kill cam, disable the kill cam
            if(killCamEnemy != null){
                // The kill cam stays on only when the hit collider's direct parent is the tracked
                // enemy. Colliders without a parent always turn it off.
                if(pRayHit.collider.transform.parent != null){
                    if(pRayHit.collider.transform.parent.gameObject != killCamEnemy.gameObject){
                        Scripts.levelScript.DisableKillCam();
                    }
                }else{
                    Scripts.levelScript.DisableKillCam();
                }
            }

            // Create bullet hole / decal
            bool createBulletHole = false;
            bool createBulletImpact = false;
            string layerType = "Default";
            int layer = pRayHit.collider.gameObject.layer;

            // Default layer: hole and impact, named by ground type. Buildings: hole and impact
            // with the Default name. Enemy: flesh effects, or a Default impact otherwise. Water:
            // impact only.
            if(layer == GameData.defaultLayer){
                createBulletHole = createBulletImpact = true;

                // The ground type comes from the hit's texture U coordinate; any other type keeps
                // the Default name.
                LevelScript.GroundType type = LevelScript.GroundTypeUV(pRayHit.textureCoord.x);
                switch(type){
                    case LevelScript.GroundType.GROUND:
                        layerType = "Level" + Data.level + "Ground";
                    break;

                    case LevelScript.GroundType.PATH:
                        layerType = "Level" + Data.level + "Path";
                    break;

                    case LevelScript.GroundType.WALL:
                        layerType = "Level" + Data.level + "Wall";
                    break;
                }

            }else if(layer == GameData.buildingsLayer){
                createBulletHole = createBulletImpact = true;
                   
            }else if(layer == GameData.enemyLayer){
                // Enemy colliders are expected to be children of the object that holds
                // EnemyScript.
                EnemyScript enemyScript = pRayHit.collider.transform.parent.gameObject.GetComponent<EnemyScript>();
                if(enemyScript == null){
                    Debug.LogError("Expected enemyscript on object: " + pRayHit.collider.transform.parent.gameObject.name);
                }
                EnemyScript.BulletHitType hitType = enemyScript.SpecificBulletHit(damageInfo);
                if(hitType == EnemyScript.BulletHitType.FLESH){
                    // Shotgun flesh hits play a sound only while the enemy has five or fewer
                    // AudioSources, which limits overlapping pellet sounds. Random.Range(1, 4)
                    // picks ImpactFlesh1 to ImpactFlesh3.
                    if(pBulletType != "Shotgun" || enemyScript.gameObject.GetComponents<AudioSource>().Length <= 5){
                        Scripts.audioManager.PlaySFX("Impacts/ImpactFlesh" + Random.Range(1, 4), enemyScript.gameObject);
                    }
                }
                
                if(killCamEnemy != null && enemyScript == killCamEnemy){
                    // Don't do anything at this point... We will do a full kill shot soon, which will spawn much nastier blood!
                }else if(hitType == EnemyScript.BulletHitType.FLESH){
                    // Picks BloodHit1 to BloodHit4 and parents it to the hit collider so it moves
                    // with the enemy. It is removed after its first child's particle duration.
                    GameObject bloodSplat = Loader.LoadGameObject("Shared", "Effects/BloodHit" + Random.Range(1, 5));
                    bloodSplat.transform.position = pRayHit.point;
                    bloodSplat.transform.rotation = Quaternion.LookRotation(-transform.up) * Quaternion.Euler(Random.Range(-30, 10), Random.Range(-80, 80), 0f);
                    bloodSplat.transform.parent = pRayHit.collider.transform;

                    Destroy(bloodSplat, bloodSplat.transform.GetChild(0).GetComponent<ParticleSystem>().duration);
                }else{
                    createBulletImpact = true;
                    layerType = "Default";
                }

            }else if(layer == GameData.waterLayer){
                createBulletImpact = true;
                layerType = "WaterMilkHoney";
            }

            // NOTE: The bulletholes must be created before bulletimpacts, because it turns out that some bulletholes are inside walls etc, which means bulletimpacts are unaccessable, which means 0 point for death!
            if(createBulletHole){
                // Samples the lightmap at the hit's second UV set. For example, UV (0.5, 0.25) on
                // a 1024 texture gives pixel (512, 256). A red value of 0.75 or less selects the
                // InShadow decal variant.
                bool tileInShadow = false;
                if(layer == GameData.defaultLayer || layer == GameData.buildingsLayer){
                    // Without a renderer the shadow test is skipped, and the hole is still created
                    // as not in shadow.
                    if(pRayHit.collider.renderer != null){  // Decals need a renderer, else the game doesn't work!

                        if(layer == GameData.defaultLayer){
                            int lightMapRayPosX = (int)(pRayHit.textureCoord2.x * LevelScript.lightMapGroundTexture.width);
                            int lightMapRayPosY = (int)(pRayHit.textureCoord2.y * LevelScript.lightMapGroundTexture.height);
                            tileInShadow = LevelScript.lightMapGroundTexture.GetPixel(lightMapRayPosX, lightMapRayPosY).r <= 0.75f;
                        }else{
                            int lightMapRayPosX = (int)(pRayHit.textureCoord2.x * LevelScript.lightMapBuildingTexture.width);
                            int lightMapRayPosY = (int)(pRayHit.textureCoord2.y * LevelScript.lightMapBuildingTexture.height);
                            tileInShadow = LevelScript.lightMapBuildingTexture.GetPixel(lightMapRayPosX, lightMapRayPosY).r <= 0.75f;
                        }
                    }
                }
                    // Create random rotation
                Quaternion randomSpin = Quaternion.Euler(0.0f, Random.Range(0, 360),0.0f);   // Random spin X,Y,Z: 0.0f, Random.Range(0,360), 0.0f
                    // Create rotation based on normal, add the random spin and fix it to be the correct orientation
                Quaternion impactRotation = Quaternion.LookRotation(pRayHit.normal) * Quaternion.Euler(-90f, 0.0f, 0.0f) * randomSpin;
                GameObject impact = Loader.LoadGameObject("Shared", "Effects/BulletHoles/BulletHole" + layerType + (tileInShadow ? "InShadow" : string.Empty));
                // Lifted 0.01 along the normal so the decal sits just off the surface. Holes are
                // parented to the hit collider and removed after 20 s.
                impact.transform.position = pRayHit.point + pRayHit.normal * 0.01f;
                impact.transform.rotation = impactRotation;
                float scale = Random.Range(0.75f, 1.25f);
                impact.transform.localScale = new Vector3(scale, scale, scale);
                impact.transform.parent = pRayHit.collider.transform;
                Destroy(impact, 20f);

                // Orientate it correctly
                impact.transform.Rotate(90f, 0f, 0f);
            }

            if(createBulletImpact){
                GameObject impact = Loader.LoadGameObject("Shared", "Effects/BulletImpacts/BulletImpact" + layerType);
                // A missing prefab only logs a warning. Impacts go under the shared effect group
                // rather than the hit collider.
                if(impact != null){
                    impact.transform.position = pRayHit.point + pRayHit.normal * 0.01f;
                    impact.transform.rotation = Quaternion.LookRotation(pRayHit.normal);
                    impact.transform.parent = LevelScript.effectGroup.transform;

                    Destroy(impact, impact.transform.GetChild(0).particleSystem.duration);
                    if(layer == GameData.waterLayer){
                        Scripts.audioManager.PlaySFX("Impacts/ImpactWater" + Random.Range(1, 5), impact);    // Only 4 water noises
                    }else{
                        Scripts.audioManager.PlaySFX("Impacts/ImpactGround" + Random.Range(1, 5), impact);
                    }
                }else{
                    Debug.LogWarning("Prefab BulletImpact" + layerType + " not found!");
                }
            }

        }else{
            // No hit: the bullet advances by the full step. It stays invisible until it has
            // travelled 4 units.
            transform.position += pRay.direction*movement;
            pDistanceTravelled += movement;

            if(pDistanceTravelled >= 4f){
                renderer.enabled = true;
            }
        }
    }
}
