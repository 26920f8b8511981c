/*
 * Player grenade launcher with hold-to-throw charging. Start loads ammo from saved game data,
 * PressAttack stamps the press time, and ReleaseAttack spends one grenade. The throw force is
 * interpolated from how long the button was held, and the grenade inherits the creature's
 * velocity.
 */
using UnityEngine;

public class GrenadeWeaponComponent : MonoBehaviour, IWeaponComponent {

	Creature parent = null;
	PlayerComponent playerComponent = null;


	CharacterAnimator characterAnimator = null;

	int ammo = 0;
	public int Ammo { get { return ammo; } }
	
	// Use this for initialization
	void Start () {
		parent = gameObject.GetComponent<Creature>();
		playerComponent = gameObject.GetComponent<PlayerComponent>();
		characterAnimator = gameObject.GetComponent<CharacterAnimator>();
        ammo = CoreSystems.GameData.grenades;
	}

	public void Abort() {
	}
	public void ReEnable() {
	}


	/// <summary>
	/// The ammo cap applies only to player-faction owners.
	/// </summary>
	public void AddAmmo(int theAmmo) {
		ammo += theAmmo;

		if (parent.creatureFaction == Faction.PLAYER) {
			ammo = Mathf.Min(ammo, CoreSystems.GameDataUtil.PlayerData.MaxGrenades);
		}
	}

    float grenadeStart = 0f; // on press time

	public void PressAttack() {
		if (CoreSystems.PlayerData.HasGrenades) {
			grenadeStart = Time.realtimeSinceStartup;
		}
	}

	public void ReleaseAttack() {
		if (CoreSystems.PlayerData.HasGrenades) {
			if (ammo > 0) {
				ammo--;
				

				// Holding for half of GRENADE_CHARGE_TIME gives a factor of 0.5, so the force
				// lands midway between min and max. A release with no earlier press measures from
				// time 0 and clamps to full force.
				float grenadeTime = (Time.realtimeSinceStartup - grenadeStart) / CoreSystems.Constants.GRENADE_CHARGE_TIME;
				grenadeTime = Mathf.Clamp(grenadeTime, 0f, 1f);
				float grenadeVel = Mathf.Lerp(CoreSystems.Constants.GRENADE_FORCE_MIN, CoreSystems.Constants.GRENADE_FORCE_MAX, grenadeTime);

				GameObject grenade = null;
				// Super grenades replace normal ones once unlocked, and both spawn at the owner's
				// grenade anchor.
				if (CoreSystems.PlayerData.HasSuperGrenades) {
					grenade = (GameObject) Instantiate(playerComponent.SuperGrenadePrefab.gameObject, parent.AnchorGrenade.transform.position, Quaternion.identity);
				} else {
					grenade = (GameObject) Instantiate(playerComponent.GrenadePrefab.gameObject, parent.AnchorGrenade.transform.position, Quaternion.identity);
				}
				
				Projectile proj = grenade.GetComponent<Projectile>();
				proj.SetDir(characterAnimator.xDir);
				proj.parent = parent;

				Grenade grenadeScript = grenade.GetComponent<Grenade>();
				grenadeScript.AddForce = grenadeVel;
				grenadeScript.InheritSpeed = parent.Motor.movement.velocity;
			}
		}
	}
	
	public bool IsCharging() {
		return false;
	}

	public void AttackAnimationComplete() {		
	}

}
