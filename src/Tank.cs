/*
 * Runs a tank enemy whose turret stays lowered and undamageable while its idle launchers fire.
 * FireShot turns those launchers off, raises the turret, makes the tank damageable and fires a
 * volley. It keeps the turret up until TurretUpTime passes or the tank takes damage, then makes it
 * undamageable again, restores the launchers and lowers the turret. Update mirrors the turret
 * sprite to face the player.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class Tank : ShooterModule{

	public GameObject TurretAnchor;
	public Animation TurretBase;
	
	public AnimationClip TankUp;
	public AnimationClip TankDown;
	
	/// <summary>
	/// Captured in Awake and restored before raising and after lowering the turret.
	/// </summary>
	public Vector3 turretDefaultPosition;
	
	
	public int ShotsFired;
	public float waitBeforeFirstShot;
	
	public float waitBetweenShots;
	
	public float DisableLaunchersTime;
	
	public float TurretUpTime;
	
	public GameObject TurretSprite;
	
	public SimpleProjectileLauncher[] LaunchersDuringIdle;

	void Awake(){
		turretDefaultPosition = TurretBase.gameObject.transform.localPosition;
		Creature creature = GetComponent<Creature>();
		creature.takesNoDamage = true;
		
	}
	
	// Update is called once per frame
	void Update () {
		
		// The player is to the right, so a 180° turn about Y mirrors the sprite.
		if( ( CoreSystems.GameMaster.PlayerObject.transform.position - transform.position ).x > 0 ){
			
			
			TurretSprite.transform.eulerAngles = new Vector3(0,180,0);
			
		}else{
			
			TurretSprite.transform.eulerAngles = new Vector3(0,0,0);
			
		}
		
		
	}
	
	void enableLaunchers( bool enable ){
		
		foreach( SimpleProjectileLauncher spl in LaunchersDuringIdle ){
			
			spl.LauncherEnabled = enable;
		}
		
	}
	
	public override IEnumerator FireShot()
	{	
		
		Creature creature = GetComponent<Creature>();

		TurretBase.transform.localPosition = turretDefaultPosition;
		
		// Stays set for the whole sequence and is cleared only after the reload wait at the end.
		isBusy = true;
		
		enableLaunchers( false );
		
		yield return new WaitForSeconds( DisableLaunchersTime );
		
		TurretBase.clip = TankUp;
		TurretBase.Play();
		
		while( TurretBase.isPlaying ){
			
			yield return new WaitForEndOfFrame();
			
		}
		// HP snapshot taken once the turret is up; the wait below ends as soon as currentHp
		// changes, so any hit lowers the turret early.
		int hpWhenRaised = creature.currentHp;
		creature.takesNoDamage = false;
		yield return new WaitForSeconds( waitBeforeFirstShot );
		
		int counter = ShotsFired;
		
		while( counter > 0 ){
			
			LaunchProjectile();
			
			yield return new WaitForSeconds( waitBetweenShots );
			
			counter -= 1;
			
		}
		
		float turretUpCounter = 0;
		
		while( turretUpCounter < TurretUpTime && hpWhenRaised == creature.currentHp ){
			
			turretUpCounter += Time.deltaTime;
			
			yield return new WaitForEndOfFrame();

		}
		
		// Made undamageable again before the lowering animation plays.
		creature.takesNoDamage = true;
		enableLaunchers( true );
		
		TurretBase.clip = TankDown;
		TurretBase.Play();
		
		while( TurretBase.isPlaying ){
			
			yield return new WaitForEndOfFrame();
			
		}
		
		TurretBase.transform.localPosition = turretDefaultPosition;
		
		yield return new WaitForSeconds( reloadTime );
		
		isBusy = false;
		
	}
	

}
