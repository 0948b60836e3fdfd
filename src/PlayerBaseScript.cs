/*
 * Base for player controllers. Every hook is virtual and does nothing or returns a neutral value
 * (not dead, nothing under the cursor, no kill cam), so a subclass that leaves a hook alone keeps
 * that neutral behaviour.
 */
using UnityEngine;

public class PlayerBaseScript : MonoBehaviour {

	private float pHealth = 0.0f;
	/// <summary>
	/// Every write is copied to GameData.player.health, which keeps the shared player data in step.
	/// </summary>
	public float health {
		get { return pHealth; }
		set { pHealth = value; GameData.player.health = pHealth; }
	}
	
	public string BFG = string.Empty;
	public string Grenade = string.Empty;
	public string Health = string.Empty;

	public bool pIdleVariation = false;
	
	
	///
	/// default init.
    ///
    public virtual void Damage( float damage ) {
    }
    public virtual void SetCameraMode( ) {
    }
    public virtual void FallToDeath() {
    }
    public virtual bool IsDead() {
        return false;
    }
    public virtual Camera GetActiveCamera() {
        // Returns the Camera component on this same object, or null if it has none.
        return camera;
    }
    public virtual void LockCharacter() {
    }
    public virtual void UnlockCharacter() {
    }
    public virtual void SetToPositionAndAngle( Vector3 aPosition, float anAngle) {
    }
    public virtual void LevelComplete() {
    }
    public virtual void PickUp( string aPickUpName ) {
    }
    public virtual EnemyScript CheckSniperRifleKillCam() {
        return null;
    }
    /// default end
    
    
    /// Added for 3PS.
    public virtual void SetDefaultWeapon() {
    }
     
    public virtual bool EnemyUnderCursor() {
        return false;
    }
    public virtual bool CupCakeUnderCursor() {
        return false;
    }
    
    public virtual void EnterCutScene() {	
    }
    
    public virtual void ExitCutScene() {
    }
    
    public virtual void DisableScope() {
    }
}
