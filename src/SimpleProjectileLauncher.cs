/*
 * Fires projectiles from a loop that runs in a coroutine started in Start. Each cycle picks a
 * random reload time. A launcher with no master waits that long on its own. A launcher with a
 * master watches the master's timeSinceLastShot so both fire in step. A shot goes out only if the
 * flag check, the player-distance bounds and LauncherEnabled all allow it. LaunchProjectile picks
 * a fixed, random or player-aimed direction and spawns a random prefab at gameplay depth, then
 * sets up its Projectile. When keepTrackOfCount is set, spawned objects are counted against
 * maxProjectilesAlive.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SimpleProjectileLauncher : MonoBehaviour {
	
	// Owner of the projectiles it generates.
	public Creature optionalOwner;
	
	/// <summary>
	/// When set, this launcher's timing follows master.timeSinceLastShot instead of its own
	/// WaitForSeconds.
	/// </summary>
	public SimpleProjectileLauncher master;
	public GameObject[] prefabs;
	
	public float reloadTimeSecondsMin;
	public float reloadTimeSecondsMax;
	
	public Vector3 direction;
	public bool useRandomDirection;
	public bool aimAtPlayer;
	public Vector3 direction2;
	
	public float projectileVelocity;
	
	public float maxDistance;
	public bool ignoreMaxDistance;
	public bool ignoreMinDistance = true;
	public float minDistance;

	/// <summary>
	/// Flag name; when non-empty, a launch is skipped whenever the flag's state equals keyPolarity.
	/// </summary>
	public string listenForKey;
	
	bool launcherEnabled = true;
	bool hasFiredFirstShot = false;
	
	public bool keyPolarity = true;
	
	bool isFirstShot = true;

	public bool useFixedFirstDuration;
	public float firstDuration;
	
	/// <summary>
	/// Seconds since this launcher last fired, read by launchers that use this one as master.
	/// </summary>
	public float timeSinceLastShot;

	public bool keepTrackOfCount;
	public List<GameObject> currentProjectiles;
	public int maxProjectilesAlive;
	
	public bool LauncherEnabled{
		get{
			return launcherEnabled;
		}
		set{
			launcherEnabled = value;
		}
	}

	// Use this for initialization
	void Start () {
		
		StartCoroutine( LauncherMethod() );
		
	}
	
	// Update is called once per frame
	void Update () {
		
		timeSinceLastShot += Time.deltaTime;
		
		// Held at zero until the first shot, so a follower blocks until its master has fired once.
		if( !hasFiredFirstShot ){
			
			timeSinceLastShot = 0;
			
		}
		
	}
	
	IEnumerator LauncherMethod(){

		if( keepTrackOfCount ){
			
			currentProjectiles = new List<GameObject>();
			
		}

		while( true ){
			
			float duration = Random.Range( reloadTimeSecondsMin, reloadTimeSecondsMax );
			
			// The first delay of an independent launcher runs from 0.1 to the max reload, or is
			// firstDuration when useFixedFirstDuration is set.
			if( isFirstShot && master == null){
				
				isFirstShot = false;
				duration = Random.Range( 0.1f, reloadTimeSecondsMax );
				
				if( useFixedFirstDuration ){
				
					duration = firstDuration;
				}
				
			}
			
			if( master == null ){
				
				yield return new WaitForSeconds( duration );
				
			}else {
				
				// Follower waits until the master's timer reaches this cycle's duration.
				while( master.timeSinceLastShot < duration ){
					yield return new WaitForEndOfFrame();
				}
				
			}
			
			// With no player, this huge distance passes only when ignoreMaxDistance is set.
			float distance = 9999999f;
			
			if( CoreSystems.GameMaster.PlayerObject != null ){
			
				distance = ( transform.position - CoreSystems.GameMaster.PlayerObject.transform.position ).magnitude;
				
			}

		
			bool skipLaunch = false;
			
			if( listenForKey != null && listenForKey.Length > 0 ){
				
				// Example: keyPolarity true and flag set means skip; keyPolarity false and flag
				// clear also means skip.
				skipLaunch = keyPolarity == CoreSystems.GameDataUtil.getFlagState( listenForKey );
			}
			
			if( !skipLaunch ){
				if( distance < maxDistance || ignoreMaxDistance ){
					
					if( ignoreMinDistance || distance > minDistance ){
						
							if( LauncherEnabled ){
								
								LaunchProjectile();
								
								timeSinceLastShot = 0;
								
								hasFiredFirstShot = true;
								
							}
					}
				}
			}
			
			
			if( master != null ){
			
				// After firing, waits until the master fires again and its timer drops back below
				// duration, so the follower fires once per master shot and not every frame.
				while( master.timeSinceLastShot > duration ){
				
					yield return new WaitForEndOfFrame();
				}
				
			}
			
			yield return new WaitForEndOfFrame();
		}
	}

	bool isAllowedToLaunch(){
		
		// If the list is under the limit, returns at once; otherwise it drops destroyed entries,
		// which compare equal to null in Unity, and checks again.
		if( currentProjectiles.Count < maxProjectilesAlive ){
			return true;
		}
		
		// Try cleaning up the list by dropping the projectiles of null value.
		List<GameObject> listWithoutNulls = new List<GameObject>();
		
		foreach( GameObject currentProjectile in currentProjectiles){
			
			if( currentProjectile != null ){
				
				listWithoutNulls.Add( currentProjectile );
			}
			
		}
		
		currentProjectiles = listWithoutNulls;
		
		if( currentProjectiles.Count < maxProjectilesAlive ){
			return true;
		}
			
		return false;
	}

	void LaunchProjectile(){
		
		if( keepTrackOfCount ){
			
			if( !isAllowedToLaunch() ){
				
				return;
			}
		}
		
		Vector3 launchDirection = direction;
		
		if( useRandomDirection ){
			
			// Each of x and y is drawn between direction and direction2; z is zero.
			launchDirection = new Vector3( Random.Range(direction.x,direction2.x), Random.Range(direction.y,direction2.y), 0 );
		}
		
		if( aimAtPlayer && CoreSystems.GameMaster.PlayerObject != null ){
			
			// Aiming overrides both the fixed and random direction while there is a player.
			launchDirection = CoreSystems.GameMaster.PlayerObject.transform.position - transform.position;
		}
		
		// Only the direction is used; speed always comes from projectileVelocity.
		Vector3 theVelocity = launchDirection.normalized * projectileVelocity;
		
		Vector3 attackPosition = transform.position;
		attackPosition.z = CoreSystems.GameplayDepth;
				
		// The int Random.Range excludes its upper bound, so any prefab index can be chosen.
		GameObject projectileObject = (GameObject) Instantiate( prefabs[ Random.Range(0, prefabs.Length) ], attackPosition, Quaternion.identity );
		
		Projectile proj = projectileObject.GetComponent<Projectile>();
		
		if( proj != null ){
			
			proj.parent = optionalOwner != null ? optionalOwner : null;
			proj.ProjectileFaction = Faction.Animals; 
			proj.speed = theVelocity;
			// xDir takes the sign of the horizontal velocity, and stays 0 for a purely vertical
			// shot.
			proj.xDir = 0;
			
			if( theVelocity.x>0 ){
				proj.xDir = 1;
			}
			if( theVelocity.x<0 ){
				proj.xDir = -1;
			}

		}

		if( keepTrackOfCount ){
			
			currentProjectiles.Add( projectileObject );
		}
	}
	
}
