/*
 * A crystal that accepts hammer or projectile hits only of its required element. A supercharged
 * hit costs four HP, a charged hit two, and any other hit one, and the visible stage changes as
 * damage builds. At zero HP it saves a per-scene flag, plays a sound, may drop gold, and destroys
 * itself. On Start, that saved flag removes an already broken crystal.
 */
using UnityEngine;

public class BreakableCrystal : Mechanic {
    public Element RequiredElement = Element.Regular;
    public GameObject[] stages = null;
    public float hitsPerStage = 0;
    public int hitsCounter = 0;
    public int stageIndex = 0;

    public AudioClip hitSfx;
    public AudioClip destructionSfx;

    public int HP = 3;

    public int DropsGoldValue = 0;

    public GameObject GoldDropPoint;
    
    
    /// <summary>
    /// Built from the scene name and Position2d(), so the key identifies the crystal by scene and
    /// placement.
    /// </summary>
    public string generateKey(string sceneName) {
        return sceneName + ".breakablecrystal." + Position2d();
    }

	// Use this for initialization
	void Start () {
        
        // Needs at least one stage; only the first one starts visible.
        stages[0].SetActiveRecursively(true);
        for (int i = 1; i < stages.Length; i++) {
            stages[i].SetActiveRecursively(false); 
        }
        // With HP 3 and 3 stages, each stage lasts 1 hit. With HP 5 and 2 stages the value is 2.5,
        // so the integer counter advances the stage every 3 hits.
        hitsPerStage = (float)HP / stages.Length;
        string key = generateKey(CoreSystems.GameMaster.CurrentArea.SceneName);
        
        if (CoreSystems.GameDataUtil.getFlagState(key)) {
            Destroy(this.gameObject);
        }

    }


    public void Impact(HammerChargeLevel chargeLevel, Element weaponElement) {
        if (weaponElement != RequiredElement) {
            return;
        }
        int multiplier = 1;
        if (chargeLevel == HammerChargeLevel.charged) {
            multiplier *= 2;
        } else if (chargeLevel == HammerChargeLevel.supercharged) {
            multiplier *= 4;
        }
        
        for (int i = 0; i < multiplier; i++) {
            SubtractOneHp();
        }
        
        if (HP <= 0) {
            // An index of -1 matches no stage, so UpdateVisualState hides all stages before the
            // object is destroyed.
            stageIndex = -1; 
            UpdateVisualState();
            
            CoreSystems.SoundManager.PlaySoundEffect(destructionSfx, transform.position);           
            
            // Handle persistent data
            string key = generateKey(CoreSystems.GameMaster.CurrentArea.SceneName);
            CoreSystems.GameDataUtil.setFlagState(key, true);
            
            if (DropsGoldValue > 0) {
                CoreSystems.GameMaster.DropExactValueGoldAtPosition(DropsGoldValue, GoldDropPoint.transform.position);
            }
            Destroy(this.gameObject);
            
        } else {
            UpdateVisualState();
            
            CoreSystems.SoundManager.PlaySoundEffect(hitSfx, transform.position);
            
            animation.Play();   
        }
        
        
    }

    private void SubtractOneHp() {
        HP--;
        hitsCounter++;
        if (hitsCounter >= hitsPerStage) {
            stageIndex++;
            hitsCounter = 0;
        }   
    }

    private void UpdateVisualState() {
        for (int i = 0; i < stages.Length; i++) {
            if (i == stageIndex) {
                stages[i].SetActiveRecursively(true);
            } else {
                stages[i].SetActiveRecursively(false);
            }
        }
    }
    
    /// <summary>
    /// Colliders carrying Destructive are passed on to that component. Projectiles not flagged
    /// DisableSimpleProjectile are told they hit and count as a charged hit worth two HP.
    /// </summary>
    public void OnCollisionDelegator(Collider other) {
        var destructive = other.gameObject.GetComponent<Destructive>();
        if (destructive != null) {
            destructive.HitBreakableCrystal(this);
        }
        var projectile = other.gameObject.GetComponent<Projectile>();
        if (projectile != null && !projectile.DisableSimpleProjectile) {
            projectile.Impact();
            Impact(HammerChargeLevel.charged, projectile.element);
        }
    }
}
