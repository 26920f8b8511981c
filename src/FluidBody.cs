/*
 * Builds and runs a body of fluid between three corner tiles. Start sizes a trigger box from their
 * positions and fills the width with FluidPillar objects, each a stack of sprites that moves as a
 * spring. A creature entering or leaving switches its motor medium, joins or leaves the occupant
 * list, and causes splashes, sounds, trails and a ripple. Update hurts occupants on a timer,
 * spawns ambient effects near the player, and sometimes starts a random wave. Visuals and tuning
 * come from the topLeft tile.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FluidBody : Mechanic {
	
    public PhysicalMediumType fluidType;

    public FluidTile topLeft;
    public FluidTile topRight;
    public FluidTile bottomRight;

    BoxCollider boxCollider = null;
	
	List<FluidPillar> pillars = null;

    List<Creature> occupants = null;

    private float counter = 0.0f; // For handling "DealsDamagePerTimeSeconds"
    
    /// <summary>
    /// Sign and scale of the next ripple's push: 1 on entry, -0.5 on exit and -1 for random waves.
    /// rippleEffect multiplies it by -0.65.
    /// </summary>
    private float direction = 1.0f;
    /// <summary>
    /// These fields pass ripple parameters to rippleEffect. StartCoroutine runs it up to its first
    /// yield at once, so it copies them before a later ripple can overwrite them.
    /// </summary>
    private float rippleIntensity = 0.0f;
    private int   ripplePillarIndex = 0;

    private bool rippleEffectBusy = false;
    
    
	
	// Use this for initialization
	void Start () {
        occupants = new List<Creature>();

		pillars = new List<FluidPillar>();
        calculateSize(topLeft.transform.position, topRight.transform.position, bottomRight.transform.position);
        
        boxCollider = gameObject.AddComponent<BoxCollider>();
		boxCollider.center = calculateColliderCenter();
		boxCollider.size = calculateColliderSize();

		boxCollider.isTrigger = true;
        
		// Creates one pillar per step of tilesWidth, placed TILE_SIZE apart starting at the
		// top-left tile. Each pillar takes its damping and spring from topLeft.
		for(int wx = 0; wx < tilesWidth; wx++)
        {
            GameObject pillarObject = new GameObject();
            pillarObject.name = "FluidPillar";
            pillarObject.transform.parent = this.gameObject.transform;
            pillarObject.transform.position = topLeft.transform.position + new Vector3(wx * CoreSystems.Constants.TILE_SIZE, 0.0f, 0.0f);

            FluidPillar pillar = pillarObject.AddComponent<FluidPillar>();
            pillar.Damping = topLeft.rippleDamping;
            pillar.Spring = topLeft.rippleSpring;
            bool firstTile = true;
            // Each pillar stacks tilesHeight + 1 sprites downward. The first uses topSprite for
            // the surface and the rest use sprite.
            for(int wy = 0; wy < (tilesHeight+1); wy++)
            {
                GameObject tile = null;
                if(firstTile) { 
                    tile = Instantiate(topLeft.topSprite) as GameObject;
                    firstTile = false;   
                } else { 
                    tile = Instantiate(topLeft.sprite) as GameObject;
                } 
                var sprite = tile.GetComponent<tk2dSprite>();
                var bounds = sprite.GetBounds();
                // Shifts a sprite down by how much its half-height exceeds half a tile, so its top
                // edge lines up with the tile's top. With a TILE_SIZE of 16 and a 24-tall sprite,
                // extents.y is 12 and correction is 4, so the centre moves 4 units lower.
                var correction = bounds.extents.y - (CoreSystems.Constants.TILE_SIZE/2);

                tile.transform.parent = pillar.transform;
                tile.transform.localPosition = new Vector3(0.0f, (-1 * wy * CoreSystems.Constants.TILE_SIZE) - correction, 0.0f);
            }
				
            pillars.Add(pillar);
		}

	}
	
	public void Update () 
    {
        // first of all check this:
        if (occupants.Count > 0 && topLeft.DealsDamagePerTimeSeconds > 0.0f) {
            // With a value of 0.5, every occupant loses 1 each half second, and 0 turns damage
            // off. The counter is kept while the body is empty, so a new occupant's first tick can
            // come early.
            counter += Time.deltaTime;
            if (counter >= topLeft.DealsDamagePerTimeSeconds) {
                counter = 0.0f;
                foreach(Creature occupant in occupants) {
                    occupant.hurtByFluid(1);
                }
            }
        }


        // No ambient effects spawn while Time.timeScale is 0.
        if (Time.timeScale > 0.0f) {
            spawnEffectsTop();
            spawnEffectsAllOver();
            spawnEffectsBottom();    
        }
        
        // A random wave is rolled once per frame. A value of 5 starts one on about 5 in 1000
        // unpaused frames, at a random pillar.
        if (!CoreSystems.GameMaster.IsPaused && topLeft.randomWavesFrequencyPartPerThousand > 0.0f && (Random.Range(0, 1000) < topLeft.randomWavesFrequencyPartPerThousand)) {
            rippleIntensity = topLeft.randomWavesIntensity;
            ripplePillarIndex = Random.Range(0, pillars.Count);
            
            direction = -1.0f;
            StartCoroutine(rippleEffect());
        }
	}

    private void spawnEffectsTop() {
        var spawnEffect = pickRandomEffect(topLeft.randomSpawnEffectsTop, topLeft.probabilityTopPPT);
        if (spawnEffect != null) {
            // Effects spawn within 300 units left or right of the player at z -5. Top effects sit
            // half a tile above the top-left tile.
            var spawnPosition = new Vector3(Random.Range(CoreSystems.GameMaster.PlayerObject.transform.position.x - 300.0f, 
                                                            CoreSystems.GameMaster.PlayerObject.transform.position.x + 300.0f),
                                            topLeft.transform.position.y + (CoreSystems.Constants.TILE_SIZE/2),
                                            -5.0f);
                                    
            Instantiate(spawnEffect, spawnPosition, Quaternion.identity);
        }
    }

    private void spawnEffectsAllOver() {
        var spawnEffect = pickRandomEffect(topLeft.randomSpawnEffectsAllOver, topLeft.probabilityAllOverPPT);
        if (spawnEffect != null) {
            // All-over effects take a random height between the top line and the bottom-right
            // tile.
            var spawnPosition = new Vector3(Random.Range(CoreSystems.GameMaster.PlayerObject.transform.position.x - 300.0f, 
                                                            CoreSystems.GameMaster.PlayerObject.transform.position.x + 300.0f),
                                            Random.Range(topLeft.transform.position.y + (CoreSystems.Constants.TILE_SIZE/2),bottomRight.transform.position.y),
                                            -5.0f);
                                    
            Instantiate(spawnEffect, spawnPosition, Quaternion.identity);
        }
    }
    
    private void spawnEffectsBottom() {
        var spawnEffect = pickRandomEffect(topLeft.randomSpawnEffectsBottom, topLeft.probabilityBottomPPT);
        if (spawnEffect != null) {
            // Bottom effects sit one and a half tiles above the bottom-right tile.
            var spawnPosition = new Vector3(Random.Range(CoreSystems.GameMaster.PlayerObject.transform.position.x - 300.0f, 
                                                            CoreSystems.GameMaster.PlayerObject.transform.position.x + 300.0f),
                                            bottomRight.transform.position.y + (CoreSystems.Constants.TILE_SIZE/2) + CoreSystems.Constants.TILE_SIZE,
                                            -5.0f);
                                    
            Instantiate(spawnEffect, spawnPosition, Quaternion.identity);
        }
    }


    /// <summary>
    /// Returns a random prefab with a chance of probabilityPPT in 1000 per call, so 250 gives 25%.
    /// Returns null when the array is null or empty, or when the roll fails.
    /// </summary>
    private GameObject pickRandomEffect(GameObject[] spawnEffects, float probabilityPPT) {
        if (spawnEffects != null) {
            if (spawnEffects.Length > 0) {
                if (Random.Range(0, 1000) < probabilityPPT) {
                    return spawnEffects[Random.Range(0, spawnEffects.Length)];                           
                }
            }
        }
        return null;
    }

	public void OnTriggerEnter(Collider other) 
    {
		// Column of the entering object, counted in tiles from the body's origin and kept within
		// the pillars.
		int pillarIndex = Mathf.Clamp((int)((other.gameObject.transform.position.x -  this.gameObject.transform.position.x) / (CoreSystems.Constants.TILE_SIZE)), 0, pillars.Count - 1);
        // Every collider gets the message, but only creatures go on to splash.
        other.SendMessage("OnEnterFluidBody",null, SendMessageOptions.DontRequireReceiver);

        Creature creature = other.GetComponent<Creature>();
        
        // A creature counts only if its medium is not already this fluid type and it has lived
        // longer than SPLASH_MIN_LIVE_TIMER. So it is not added again by an overlapping body of
        // the same fluid, and a newly spawned creature causes no splash.
        if (creature != null && creature.Motor.CurrentMedium != this.fluidType && creature.AliveTimer > CoreSystems.Constants.SPLASH_MIN_LIVE_TIMER) {
            occupants.Add(creature);
            creature.Motor.CurrentMedium = this.fluidType;
			
			if(!rippleEffectBusy)
			{
	            rippleIntensity = topLeft.rippleIntensity;
	            ripplePillarIndex = pillarIndex;
	            direction = 1.0f;
	            StartCoroutine(rippleEffect());   
			}

            if (topLeft.splashDownEffect != null) {
                // Splash effects appear 24 units below the creature and 5 units along -z.
                Instantiate(topLeft.splashDownEffect, creature.transform.position + new Vector3(0.0f, -24.0f, -5.0f), Quaternion.identity);
            }
            if (topLeft.trailEffectDown != null) {
                var trailEffectMainObject = Instantiate((topLeft.trailEffectDown)) as GameObject;
                trailEffectMainObject.transform.parent = creature.AnchorEffects.transform;
                trailEffectMainObject.transform.localPosition = Vector3.zero;

                TimedTrailEffect timedTrailEffect = trailEffectMainObject.GetComponent<TimedTrailEffect>();
                timedTrailEffect.optionalOwner = creature;
            }
            
            CoreSystems.SoundManager.PlaySoundEffect(topLeft.splashDownSfx, other.gameObject.transform.position);   

        }
        
    }
    
	public void OnTriggerExit(Collider other) 
    {
        int pillarIndex = Mathf.Clamp((int)((other.gameObject.transform.position.x - this.gameObject.transform.position.x) / (CoreSystems.Constants.TILE_SIZE)), 0, pillars.Count - 1);
        other.SendMessage("OnExitFluidBody", null, SendMessageOptions.DontRequireReceiver);

        Creature creature = other.GetComponent<Creature>();
        // Mirrors entry: only a creature whose medium is still this fluid type is removed, and its
        // medium becomes Air.
        if (creature != null && creature.Motor.CurrentMedium == this.fluidType && creature.AliveTimer > CoreSystems.Constants.SPLASH_MIN_LIVE_TIMER) {

            occupants.Remove(creature);
            creature.Motor.CurrentMedium = PhysicalMediumType.Air;

            if (!rippleEffectBusy) { 
                rippleIntensity = topLeft.rippleIntensity;
                ripplePillarIndex = pillarIndex;
                // Leaving pushes the surface the opposite way at half strength.
                direction = -0.5f;
                StartCoroutine(rippleEffect());
            }

            if (topLeft.splashUpEffect != null) {
                Instantiate(topLeft.splashUpEffect, creature.transform.position + new Vector3(0.0f, -24.0f, -5.0f), Quaternion.identity);
            }
            if (topLeft.trailEffectUp != null) {
                var trailEffectMainObject = Instantiate((topLeft.trailEffectUp)) as GameObject;
                trailEffectMainObject.transform.parent = creature.AnchorEffects.transform;
                trailEffectMainObject.transform.localPosition = Vector3.zero;                
            }
            CoreSystems.SoundManager.PlaySoundEffect(topLeft.splashUpSfx, other.gameObject.transform.position);   
        }
    }

	/// <summary>
	/// Adds a kick to the struck pillar, then every 2 frames spreads one pillar further each way,
	/// multiplying intensity by rippleIntensityFalloff each step until both ends pass the edges.
	/// With direction 1, intensity 1 and falloff 0.95, the struck pillar gets -0.65, the next pair
	/// -0.6175, and the pair after about -0.587.
	/// </summary>
	private IEnumerator rippleEffect () {
        int waitForFrames = 2;
        float intensity = rippleIntensity;
        float maxVelocityAdd = direction * -0.65f;
        int indexForward = ripplePillarIndex + 1;
        int indexBackward = ripplePillarIndex - 1;

        // Entry and exit clamp this index, and random waves pick it within pillars.Count.
        var pillar = pillars[ripplePillarIndex];
        if (pillar != null) {
            pillar.verticalSpeed += maxVelocityAdd * intensity;
            
            for (int i = 0; i < waitForFrames; i++) {
                yield return new WaitForEndOfFrame();    
            }
            
            while (intensity > 0.0f) {
                
                FluidPillar pillarF = null;
                if (indexForward < pillars.Count) {
                    pillarF = pillars[indexForward]; 
                }
                
                FluidPillar pillarB = null;
                if (indexBackward > -1) {
                    pillarB = pillars[indexBackward];    
                }
                
                // abort as soon as both pillar is null
                if (pillarB == null && pillarF == null) {
                    intensity = 0.0f;
                    break;
                }
                
                intensity *= topLeft.rippleIntensityFalloff;
                
                if (pillarF != null) {
                    pillarF.verticalSpeed += maxVelocityAdd * intensity;   
                }
                
                if (pillarB != null) {
                    pillarB.verticalSpeed += maxVelocityAdd * intensity;   
                }

                for (int i = 0; i < waitForFrames; i++) {
                    yield return new WaitForEndOfFrame();    
                }
                indexForward++; 
                indexBackward--; 
            }
        }
    }

}
