/*
 * Drives the player's gumship: Start loads the ship, its turret, the rider, the cupcake passenger,
 * a camera, engine effects, a blob shadow and a smoke emitter, and wires them together. Each frame
 * Update reads mouse input into yaw and pitch offsets, turns the turret, spins the rotors and
 * eases the smoothed heading and pitch toward the ship's current flight direction. Once
 * SetLookAtPoint has been called, LateUpdate aims the whole ship at that point and the turret
 * drops its smoothed pitch. Damage lowers health, plays hit feedback and calls Die at zero. Die
 * throws gibs, detaches the camera, hides the ship and halts the level's path animation.
 */
using UnityEngine;

public class PlayerGumshipScript : PlayerBaseScript {

    /// <summary>
    /// Public, but Start replaces it with a freshly loaded prefab, so any value set in the
    /// inspector is discarded.
    /// </summary>
    public GameObject pGumShip;
    public GameObject pGumShipTurret;
    public GameObject pCandy;

    private GameObject pLevel;
    /// <summary>
    /// Smoothing factors are multiplied by Time.deltaTime in Update, so a factor of 1 closes about
    /// 1/60 of the remaining gap per frame at 60 fps. Start overwrites both from the shared camera
    /// config.
    /// </summary>
    float pTurretYawSmoothing = 1.0f;
    float pTurretPitchSmoothing = 1.0f;

    public GameObject pGumShipFPS;

    private GameObject pRotorLeft;
    private GameObject pRotorRight;

    private GameObject pThrusterEffect;

    //Rotation
    float pX;
    /// <summary>
    /// pX is the mouse yaw offset in degrees and is never clamped, so the turret can turn all the
    /// way round. pY is the pitch offset, which GetInput keeps within ±45. SetRotation can set both
    /// directly.
    /// </summary>
    float pY;

    /// <summary>
    /// Empty parent inserted between the ship and the turret. RotateTurret sets its world rotation
    /// for yaw while the turret itself only takes a local pitch.
    /// </summary>
    GameObject pTurretDummy;

    public GameObject pCupCake;

    /// <summary>
    /// Smoothed yaw, kept in [-180, 180) so the shortest-way wrap in Update stays valid.
    /// </summary>
    float pTurretSmoothYawAngle;
    float pTurretSmoothPitchAngle;

    /// <summary>
    /// These angles change by 10 degrees per frame, not per second, so the rotor spin speed follows
    /// the frame rate. They are never wrapped.
    /// </summary>
    float pRotorRightRotation;
    float pRotorLeftRotation;

    //Audio
    AudioSource pEngineAudio;

    //LookAtPosition
    Vector3 pLookAtPosition = new Vector3(-999.0f, -999.0f, -999.0f);

    GameObject pShadowProjectorGO;

    /// <summary>
    /// Health at or below which the smoke emitter is switched on. Start replaces this default with
    /// the value from the shared Misc config.
    /// </summary>
    float pSmokeAtHealth = 33.3f;
    ParticleSystem pSmokeParticleSystem;

    GameObject pCamera;

    /// <summary>
    /// While true, GetInput ignores the mouse and decays pX and pY toward zero.
    /// </summary>
    bool pLockCamForward = false;

    bool pLevel5CamNotSet = true;

    //Talking
    float pCupCakeTalkTimer = 0.0f;

    void Awake()
    {
        // Registered in Awake rather than Start so that other scripts' Start methods already find
        // this instance through GameData.player.
        GameData.player.playerScript = this;
    }

	// Use this for initialization
	void Start () {
		
        //Sensitivity
        GameData.sensitivity = Data.Shared["Camera"].d["Sensitivity"].f;

        //Camera smoothing
        pTurretYawSmoothing = Data.Shared["Camera"].d["GumshipTurretYawSmooth"].f;
        pTurretPitchSmoothing = Data.Shared["Camera"].d["GumshipTurretPitchSmooth"].f;

        // Every Start resets health to full, regardless of any earlier value.
        health = 100.0f;

		//parent sound audioManager to player
        Scripts.audioManager.transform.parent=transform;
		// The audio manager becomes a child at zero offset, so sounds it plays follow the ship.
		// Die detaches it again before the ship is hidden.
		Scripts.audioManager.transform.localPosition=Vector3.zero;
		Scripts.audioManager.transform.localRotation=Quaternion.identity;

        //level, used to speed up or slow down the path the player is following
        pLevel = GameObject.Find("Level"+Data.level);

        //trippy Gameship
        pGumShip = Loader.LoadGameObject("Gumship", "GumShip_Prefab");
        pGumShip.name = "Gumship";
        pGumShip.transform.parent = this.transform;
        pGumShip.transform.localPosition = Vector3.zero;
        // Fixed local rotation that orients the loaded model under this object.
        pGumShip.transform.localRotation = Quaternion.Euler(270, 180, 0);

        //Create Dummy
        pTurretDummy = new GameObject();
        pTurretDummy.name = "TurretDummy";
        pTurretDummy.transform.parent = pGumShip.transform;
        pTurretDummy.transform.localPosition = pGumShip.transform.Find("GumShipTurret").localPosition;
        pGumShip.transform.Find("GumShipTurret").parent = pTurretDummy.transform;
        
        //Turret shit
        pGumShipTurret = transform.Find("Gumship/TurretDummy/GumShipTurret").gameObject;
        pGumShipTurret.transform.localPosition = Vector3.zero;
        pGumShipTurret.AddComponent<GumshipWeaponScript>();
        // Resets the rider seat so the candy model placed there below starts upright relative to
        // the turret.
        pGumShipTurret.transform.Find("GumShipCandy").localRotation = Quaternion.identity;
        pGumShipFPS = Loader.LoadGameObject("Gumship", "GumShipFirstPerson");
        pGumShipFPS.name = "GumshipFPS";
        pGumShipFPS.transform.parent = pGumShipTurret.transform;
        pGumShipFPS.transform.localPosition = Vector3.zero;
        pGumShipFPS.transform.localRotation = Quaternion.Euler(90, 0, 0);
		
        //Hide the FPTurret (we don't really want to see it)
        pGumShipFPS.transform.Find("FPGumShipTurret").gameObject.renderer.enabled = false;
		
        //loop over our children and hide them
        foreach(Renderer pRenderer in pGumShipFPS.GetComponentsInChildren<Renderer>())
            pRenderer.enabled = false;

        //Load Candy Model
        Material jCandyMaterial = Loader.LoadMaterial("Shared", "Characters/Candy_Material");
        // The texture bundle is named after the player model, and the asset name joins model,
        // "Skin", the skin id and "_Texture".
        jCandyMaterial.SetTexture("_MainTex", Loader.LoadTexture(GameData.playerModel, GameData.playerModel + "Skin" + GameData.playerTexture + "_Texture"));
        jCandyMaterial.SetColor("_MainColor", Color.white);

        pCandy = Loader.LoadGameObject(GameData.playerModel, GameData.playerModel + "_Prefab");
        pCandy.name = "Candy";

        //add the adapted prefab animations to the player, we gotsta hack it up this way cause Unity
        GameObject jAnimationSource = Loader.LoadGameObject("Shared", "AnimationHolder");
        // Copies every clip from the shared animation holder into the candy's Animation component
        // under the same names, so "SitGumShip" and "SitGumShipWave" are available to play.
        foreach (AnimationState pAnimation in jAnimationSource.animation)
            pCandy.animation.AddClip(jAnimationSource.animation[pAnimation.name].clip, pAnimation.name);
        pCandy.animation.Play("SitGumShip");

        // The skin material goes on the first child's renderer only.
        pCandy.transform.GetChild(0).renderer.material = jCandyMaterial;
        pCandy.transform.parent = pGumShipTurret.transform.Find("GumShipCandy");
        pCandy.transform.localPosition = Vector3.zero;
        pCandy.transform.localRotation = Quaternion.Euler(90, 0, 0);

        pCandy.transform.Find("PlayerRoot").localRotation = Quaternion.identity;
        pCandy.transform.Find("PlayerRoot").localPosition = Vector3.zero;

        GameData.LockCursor = true;

        //Camera
        pCamera = new GameObject();
        pCamera.name = "Camera";
        pCamera.AddComponent<Camera>();
        // Parented to the turret, so the camera follows both the dummy's yaw and the turret's
        // pitch. The local offset and rotation come from config lists.
        pCamera.transform.parent = pGumShipTurret.transform;

        pCamera.transform.localPosition = GenericFunctionsScript.VectorFromList(Data.Shared["Camera"].d["Gumship"].d["Offset"].l);
		pCamera.transform.localRotation = Quaternion.Euler(GenericFunctionsScript.VectorFromList(Data.Shared["Camera"].d["Gumship"].d["RotationOffset"].l));

		//Apply Options Settings (eg. custom FOV)
		Options.SetVisuals();

        //CupCake
        pCupCake = Loader.LoadGameObject("Shared", "Characters/CupCake_Prefab");
        pCupCake.transform.parent = pGumShip.transform.Find("GumShipCupCake");
        pCupCake.transform.localPosition = new Vector3(0, 0, -0.25f);
        pCupCake.transform.localRotation = Quaternion.Euler(90, 0, 0);
        pCupCake.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
        pCupCake.animation["GumshipSitting"].wrapMode = WrapMode.Loop;
        pCupCake.animation.Play("GumshipSitting");
        // Removing the collider takes the cupcake out of collisions and raycasts, including the
        // trigger handling on this object.
        Destroy(pCupCake.collider);

        
        pGumShipTurret.GetComponent<GumshipWeaponScript>().cam = pCamera.camera;
        // GumshipCameraScript must be added here before SetCameraMode runs, because that method
        // fetches it with GetComponent.
        pCamera.AddComponent<GumshipCameraScript>().turret = pGumShipTurret;
        pCamera.GetComponent<GumshipCameraScript>().playerGumshipScript = this;
        SetCameraMode();

        GameData.skyboxScript.LinkToCamera(pCamera.camera);
        
        // Sets the player layer on children that exist at this point. The thruster and smoke
        // objects attached below are parented afterwards.
        KGFUtility.SetLayerRecursively(gameObject, GameData.playerLayer);
        transform.localRotation = Quaternion.Euler(0, 0, 270);
        pRotorRight = transform.Find("Gumship/GumShipPropellorRight").gameObject;
        pRotorLeft = transform.Find("Gumship/GumShipPropellorLeft").gameObject;
        // The engine source is kept so that Die and StopEngineSound can destroy it later.
        pEngineAudio = Scripts.audioManager.PlaySFX("Misc/GumShip", 0.7f, -1);

        //Enginge effects
        pThrusterEffect = Loader.LoadGameObject("Shared", "Effects/GumShipEngine");
        pThrusterEffect.transform.parent = transform;
        pThrusterEffect.transform.localPosition = new Vector3(0, 0.4f, 0);
        pThrusterEffect.transform.localRotation = Quaternion.Euler(90.0f, 0.0f, 0.0f);

        // The shadow projector is not parented. FollowPositionScript keeps it at an offset of 5
        // units above the player, and Die destroys it separately.
        pShadowProjectorGO = Instantiate(Resources.Load("Misc/BlobShadowDarkProjector")) as GameObject;
        pShadowProjectorGO.name = "BlobShadowProjector";
        pShadowProjectorGO.transform.position = transform.position;
        Projector pProjector = pShadowProjectorGO.GetComponent<Projector>();
        pProjector.farClipPlane = 500;
        
        pShadowProjectorGO.AddComponent<FollowPositionScript>().Initialize(gameObject, new Vector3(0, 5, 0));

        GameObject pSmoke = Loader.LoadGameObject("Shared", "Effects/GumShipSmoke");
        pSmokeParticleSystem = pSmoke.particleSystem;
        pSmokeParticleSystem.transform.parent = transform;
        pSmokeParticleSystem.transform.localPosition = new Vector3(0.0f, -1.5f, 0.0f);
        // Smoke stays off until Damage brings health down to pSmokeAtHealth.
        pSmokeParticleSystem.enableEmission = false;

        pSmokeAtHealth = Data.Shared["Misc"].d["GumShipSmokeAtHealth"].f;
	}

    public override void SetCameraMode()
    {
        GumshipCameraScript pScript = pCamera.GetComponent<GumshipCameraScript>();

        // Any LastView other than exactly "FPS" selects the third-person view.
        if (GameData.LastView == "FPS")
        {
            pScript.SwitchToFPS();
        }
        else
        {
            pScript.SwitchToTPS();
        }
    }

    // Update is called once per frame
    void Update() {
        //CupCake Talk Timer
        if(pCupCakeTalkTimer > 0)
            pCupCakeTalkTimer -= Time.deltaTime;

        //Lock our cursor if not previously locked
        if (Input.GetMouseButtonDown(0) && !Data.pause && !GameData.FinishedGame)
            GameData.LockCursor = true;

        // Input, turret and smoothing all stop while paused, while the cursor is unlocked, or once
        // dead. A left click on the lines above relocks the cursor.
        if (Data.pause || !Screen.lockCursor || IsDead())
            return;

        GetInput();
        // RotateTurret runs before the smoothed angles are updated below, so it uses the values
        // from the previous frame.
        RotateTurret();

        //Spin them propellers
        pRotorLeftRotation -= 10.0f;
        // The two rotors turn in opposite directions.
        pRotorRightRotation += 10.0f;
        pRotorLeft.transform.localRotation = Quaternion.Euler(pRotorLeft.transform.localRotation.x + 90.0f, pRotorLeft.transform.localRotation.y, pRotorLeft.transform.localRotation.z + pRotorLeftRotation);
        pRotorRight.transform.localRotation = Quaternion.Euler(pRotorRight.transform.localRotation.x + 90.0f, pRotorRight.transform.localRotation.y, pRotorRight.transform.localRotation.z + pRotorRightRotation);

        // Writes the HUD weapon state every frame. An ammo value of -1 is written for the gumship.
        GameData.player.currentWeapon = "Gumship";
        GameData.player.currentAmmo = -1;

        // The ship model is rotated so that its -up axis is the direction of travel.
        Vector3 jTurretForwardVector = -transform.up;
        Vector3 jTurretForwardVectorFlattened = new Vector3(jTurretForwardVector.x, 0, jTurretForwardVector.z);

        //we might be turning our ship, and our child rotates thus, glide to the correct angle
        float jSmoothAngle = Vector3.Angle(jTurretForwardVectorFlattened, Vector3.back);

        ////rotate to the right, though the result will be between -plus 180 and minus 180 so convert to 360
        if(jTurretForwardVectorFlattened.x > 0)
            jSmoothAngle = -jSmoothAngle;
        
        // Wraps the error to the short way round. For example, a target of -170 and a current of
        // 170 give -340, which becomes +20, so the turret crosses ±180 instead of spinning back
        // 340 degrees.
        float jAngleDifference = jSmoothAngle - pTurretSmoothYawAngle;

        if (jAngleDifference >= 180.0f)
            jAngleDifference -= 360.0f;

        if (jAngleDifference < -180.0f)
            jAngleDifference += 360.0f;

        // Exponential approach: a factor of 2 and a delta time of 0.02 close 4% of the gap this
        // frame.
        pTurretSmoothYawAngle += jAngleDifference * Time.deltaTime * pTurretYawSmoothing;

        if (pTurretSmoothYawAngle >= 180.0f)
            pTurretSmoothYawAngle -= 360.0f;

        if (pTurretSmoothYawAngle < -180.0f)
            pTurretSmoothYawAngle += 360.0f;

        // Pitch is the angle between the forward vector and its horizontal projection. A forward
        // of (0, -1, -1) gives 45, which becomes -45 below because y is negative.
        float jSmoothPitchAngle = Vector3.Angle(jTurretForwardVectorFlattened, jTurretForwardVector);

        if (jTurretForwardVector.y < 0.0f)
            jSmoothPitchAngle = -jSmoothPitchAngle;

        // Pitch needs no wrapping, since Vector3.Angle against the flattened vector stays within 0
        // to 90 before the sign is applied.
        pTurretSmoothPitchAngle += (jSmoothPitchAngle - pTurretSmoothPitchAngle) * Time.deltaTime * pTurretPitchSmoothing;

		//Debug
		if(Data.debug)
		{
			// Debug keys: = and - change the level's path speed by 0.05 per press, and Left Arrow
			// kills the player.
			if(Input.GetKeyDown(KeyCode.Equals))
				pLevel.animation["PathAnimation"].speed += 0.05f;
			if(Input.GetKeyDown(KeyCode.Minus))
				pLevel.animation["PathAnimation"].speed -= 0.05f;
            if (Input.GetKeyDown(KeyCode.LeftArrow))
                Die();
		} 

        // Smoke is only switched off once health rises above the threshold again, for example
        // after a Health pickup.
        if (pSmokeParticleSystem.enableEmission && health > pSmokeAtHealth)
            pSmokeParticleSystem.enableEmission = false;
    }

    void LateUpdate()
    {
        // The initial value of -999 acts as a "no point set" sentinel. Any y above -998 means
        // SetLookAtPoint has run.
        if (pLookAtPosition.y > -998.0f)
        { 
            Vector3 pVectorToCursor = pLookAtPosition - transform.position;
            // LookRotation points the z axis at the target, and the extra Euler(0, 90, -90) maps
            // that onto the ship model's axes. Running in LateUpdate puts it after the Update
            // work.
            transform.rotation = Quaternion.LookRotation(pVectorToCursor) * (Quaternion.Euler(0, 90, -90));
        }
    }

    void OnTriggerEnter(Collider aCollider)
    {
        // Every trigger this object enters is passed to the level script to handle.
        Scripts.levelScript.PlayerEnteredTrigger(aCollider);
    }

    public override void Damage(float damage)
    {
 
		// An invulnerable player returns before the clamp, so health is left exactly as it was.
		if (GameData.playerInvulnerable)
			return;
		
        //Only damage when not dead
        if (health > 0.0f)
        {
            health -= damage;

            //Show some blood
            Scripts.interfaceScript.Blood();

            // The integer Random.Range excludes its maximum, so this picks ImpactGumShip1 to
            // ImpactGumShip4. The cupcake line below picks from 1 to 7.
            Scripts.audioManager.PlaySFX("Impacts/ImpactGumShip" + UnityEngine.Random.Range(1, 5));

            //CupCake comes with some funny lines
            if (pCupCakeTalkTimer <= 0 && health > 0.0f)
            {
                AudioSource jCupCakeGumShipHit = Scripts.audioManager.PlaySFX("Cupcake/CupcakeGumShipHit" + UnityEngine.Random.Range(1, 8));
                pCupCakeTalkTimer = jCupCakeGumShipHit.clip.length;    
            }

            GameObject jDestructionEffect = Loader.LoadGameObject("Shared", "Effects/GumShipHit");
            jDestructionEffect.transform.position = transform.position;
            jDestructionEffect.transform.parent = LevelScript.effectGroup.transform;
            // The hit effect is parented to the level's effect group and destroyed after its
            // particle duration.
            Destroy(jDestructionEffect, jDestructionEffect.particleSystem.duration);

            //Particle Systems
            if(health <= pSmokeAtHealth)
                pSmokeParticleSystem.enableEmission = true;

			if (health <= 0.0f)
			{
                Die();
			}
        }

        // The clamp turns overkill, such as 10 health minus 25 damage, into 0. It also caps
        // negative damage at 100.
        health = Mathf.Clamp(health, 0.0f, 100.0f);
    }

    public override void PickUp(string aPickUpName)
	{
        switch (aPickUpName)
        {
            // Only the Health pickup is handled in this mode: it restores full health, and Update
            // then turns the smoke off on its next frame. Any other name only logs a warning.
            case "Health":
                health = 100.0f;
                break;
            default:
				Debug.LogWarning("This pick up is not supported in gumship mode");
				break;
        }
    }

    public override bool IsDead()
    {
        // Zero counts as dead, which matches the health check in Damage.
        if (health <= 0.0f)
        {
            return true;
        }

        return false;
    }

	public void GetInput()
	{
        if (GameData.disableInput)
            return;

        // Scaling by 1 - deltaTime removes about 2% per frame at 0.02 s, easing the view back
        // toward straight ahead.
        if (pLockCamForward)
        {
            //Slowly back to normal
            pX *= 1.0f - Time.deltaTime;
            pY *= 1.0f - Time.deltaTime;
        }
        else
        {
            pX += Input.GetAxis("Mouse X") * GameData.sensitivity;
            if (GameData.invertMouse)
            {
                pY -= Input.GetAxis("Mouse Y") * GameData.sensitivity;
            }
            else
            {
                pY += Input.GetAxis("Mouse Y") * GameData.sensitivity;
            }
            // Only pitch is clamped. Yaw keeps accumulating.
            pY = Mathf.Clamp(pY, -45.0f, 45.0f);
        }
	}

    public void RotateTurret()
    {
        // World rotation: a fixed -90 on x matches the model's orientation, and the yaw on z
        // combines the mouse offset with the smoothed ship heading.
        pTurretDummy.transform.rotation = Quaternion.Euler(-90.0f, 0.0f, pX + pTurretSmoothYawAngle);
        // When a look-at point is set, LateUpdate already orients the ship, so adding the smoothed
        // pitch here would tilt the turret twice.
        if (pLookAtPosition.y > -998.0f)
        {
            pGumShipTurret.transform.localRotation = Quaternion.Euler(pY, 0.0f, 0.0f);
        }
        else
        {
            pGumShipTurret.transform.localRotation = Quaternion.Euler(pY + pTurretSmoothPitchAngle, 0.0f, 0.0f);
        }
    }

    public void SetLookAtPoint(Vector3 aPosition)
    {
        pLookAtPosition = aPosition;
        // The thruster is re-aimed to suit the look-at orientation that LateUpdate applies.
        pThrusterEffect.transform.localPosition = new Vector3(0, 0.4f, 0);
        pThrusterEffect.transform.localRotation = Quaternion.Euler(90, -90, 0);
    }

    public override bool EnemyUnderCursor()
    {
		// A ray from the screen centre, up to 1000 units long, that hits only the enemy and
		// Throwable layers. A hit counts only if its object is tagged "Hittable".
		Ray ray = pCamera.camera.ScreenPointToRay(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0.0f));
        
		RaycastHit hit;
        
		if (Physics.Raycast(ray, out hit, 1000, (1 << GameData.enemyLayer) | (1 << LayerMask.NameToLayer("Throwable"))))
            if (hit.collider.gameObject.CompareTag("Hittable"))
                return true;
        
		return false;
    }

	public override bool CupCakeUnderCursor()
	{
		// The cupcake rides along in this mode, so it is never reported as targeted.
		return false;
	}

    public void SetRotation(float aX, float aY)
    {
        // Unlike GetInput, this does not clamp pY.
        pX = aX;
        pY = aY;
    }

    public void LockCameraForward(bool aLock)
    {
        pLockCamForward = aLock;
    }

    public override void EnterCutScene()
    {
        pCamera.camera.enabled = false;
    }

    public override void ExitCutScene()
    {
        pCamera.camera.enabled = true;
        // The skybox is relinked on re-enable so it renders with this camera again.
        GameData.skyboxScript.LinkToCamera(pCamera.camera);
    }

	void Die()
    {
        health = 0.0f;
		// The audio manager is detached before the ship is deactivated, so it is not deactivated
		// along with it.
		Scripts.audioManager.transform.parent = null;
		Scripts.levelScript.PlayerDied();

        Destroy(pEngineAudio);
        
      
        // The minigun sound is stopped only if it is currently present in the audio manager.
        if (Scripts.audioManager.GetSound("MiniGun"))
          Scripts.audioManager.StopSound("MiniGun");
        

        GameObject jExplosion = Loader.LoadGameObject("Shared", "Effects/Explosion");
        jExplosion.transform.position = transform.position;
        Destroy(jExplosion, jExplosion.particleSystem.duration);

        Scripts.audioManager.PlaySFX("Weapons/ShotExplosion" + UnityEngine.Random.Range(1, 5));

        GameObject pGumShipGibs = Loader.LoadGameObject("EnemyGumShip", "EnemyGumShipGibs_Prefab");

        if (pGumShipGibs != null)
        {
            pGumShipGibs.transform.position = transform.position;
            pGumShipGibs.transform.rotation = transform.rotation;

            // Child pieces that have a collider get a forward push of 10, a random spin of 5 to
            // 15, drag and a smoke trail. Pieces without a collider are removed.
            foreach (Transform t in pGumShipGibs.transform)
            {
                if (t.collider != null)
                {
                    t.gameObject.layer = GameData.gibsLayer;

                    t.rigidbody.velocity = transform.forward * 10;
                    t.rigidbody.angularVelocity = UnityEngine.Random.onUnitSphere * UnityEngine.Random.Range(5.0f, 15.0f);
                    t.rigidbody.angularDrag = 0.7f;
                    t.rigidbody.drag = 0.7f;
                    t.rigidbody.interpolation = RigidbodyInterpolation.Interpolate;

                    t.collider.material = Loader.LoadPhysicMaterial("Shared", "Gibs_PhysicMaterial");

                    GameObject pDebrisSmokeTrail = Loader.LoadGameObject("Shared", "Effects/TurretDebrisTrail_PS");
                    pDebrisSmokeTrail.transform.parent = t;
                    pDebrisSmokeTrail.transform.localPosition = Vector3.zero;

                    //Physics cleanup, no need to keep computing collisions if they're never going to happen
                    Destroy(t.collider, 2 + UnityEngine.Random.Range(0.0f, 0.5f));
                }
                else
                    Destroy(t.gameObject);
            };
            Destroy(pGumShipGibs, 3.0f);
        }

        //Detach the camera from our player and look at the gibs
        Vector3 jTransformBackup = pCamera.transform.position;
        pCamera.transform.parent = null;
        pCamera.transform.position = jTransformBackup;
        pCamera.transform.LookAt(pGumShipGibs.transform);

        //Set to death mode
        pCamera.GetComponent<GumshipCameraScript>().SetGumshipDead();

        //Hide the player
        gameObject.SetActive(false);
        // Deactivating the player also stops its Update and LateUpdate.
        KGFUtility.SetChildrenActiveRecursively(gameObject, false);

        Destroy(pShadowProjectorGO);

        // Stopping the path animation halts the level's movement along the path after death.
        pLevel.animation["PathAnimation"].speed = 0.0f;
        pLevel.animation.Stop();
    }

    public override void DisableScope()
    { }

	public void StartWaving()
	{
		// The wave animation loops until another clip is played.
		pCandy.animation["SitGumShipWave"].wrapMode = WrapMode.Loop;
        pCandy.animation.Play("SitGumShipWave");
    }

    public void StopEngineSound()
    {
        // Unity's null check also treats an audio source already destroyed by Die as null, so the
        // source is not destroyed twice.
        if (pEngineAudio != null)
        {
            Destroy(pEngineAudio);
        }
    }
}
