/*
 * Drives a charge-up visual tied to a HammerWeaponComponent. Each frame it scales the emission
 * rate and start size of its particle systems by the weapon's charge level, or by the super-charge
 * level when super is set. It plays chargeSfx once that level passes 0.1, and it spawns
 * chargeCompleteEffect as a child, with doneSfx, when the level reaches 1. The object removes
 * itself once the weapon is gone or no longer charging.
 */
using UnityEngine;

public class ChargeEffect : MonoBehaviour {

    public ParticleSystem[] particleSystems;
    public GameObject chargeCompleteEffect;
    public HammerWeaponComponent hammerWeapon;
    private AudioSource source;

    public bool super = false;
    public float maxEmission;
    public bool disableSize;
    public float maxSize;
    public float stayAtDepth;
    /// <summary>
    /// Guards the one-time completion effect, so it is spawned only once per effect instance.
    /// </summary>
    public bool complete = false;
    public AudioClip chargeSfx;
    /// <summary>
    /// Keeps the charge sound from restarting every frame; nothing here clears it, so the sound
    /// starts once per instance.
    /// </summary>
    public bool sfxLock = false;
    public AudioClip doneSfx;

	// Use this for initialization
	void Start () {
        // A dedicated AudioSource lets this effect control its own clip and volume apart from the
        // sound manager's one-shot effects.
        source = gameObject.AddComponent<AudioSource>();
        source.volume = CoreSystems.SoundManager.sfxAudioVolume;
	}
	
	// Update is called once per frame
	void Update () {
        if (hammerWeapon == null)
        {
            Destroy(gameObject);
            // The return is needed because the rest of Update dereferences hammerWeapon.
            return;
        }
        // Destroy is deferred to the end of the frame, so the rest of Update still runs in the
        // frame where charging stops.
        if (!hammerWeapon.Charging)
            Destroy(gameObject);

        if (super)
        {
            if (chargeSfx != null && !sfxLock && hammerWeapon.SuperChargeLevel > 0.1f)
            {
                if (CoreSystems.SoundManager.enableSound)
                {
                    source.clip = chargeSfx;
                    source.Play();
                }
                sfxLock = true;
            }
        }
        else
        {
            if (chargeSfx != null && !sfxLock && hammerWeapon.ChargeLevel > 0.1f)
            {
                if (CoreSystems.SoundManager.enableSound)
                {
                    source.clip = chargeSfx;
                    source.Play();
                }
                sfxLock = true;
            }
        }

        if (!hammerWeapon.Charging)
        {
            if (source.isPlaying)
            {
                source.volume = source.volume * 0.9995f;
                if (source.volume < 0.1)
                {
                    source.Stop();
                }
            }
        }

        foreach (ParticleSystem PS in particleSystems)
        {
            if (super)
            {
                // Example: with maxEmission 100 and a level of 0.4 the emission is 40; with
                // maxSize 15 the size is 5 + 0.4 × 10 = 9, so size runs from 5 at no charge to
                // maxSize at full charge.
                PS.emissionRate = hammerWeapon.SuperChargeLevel * maxEmission;
                if (!disableSize)
                    PS.startSize = 5 + (hammerWeapon.SuperChargeLevel * (maxSize - 5));
            }
            else
            {
                PS.emissionRate = hammerWeapon.ChargeLevel * maxEmission;
                if (!disableSize)
                    PS.startSize = 5 + (hammerWeapon.ChargeLevel * (maxSize - 5));
            }
        }
        if (super)
        {
            if (!complete && hammerWeapon.SuperChargeLevel >= 1)
            {
                complete = true;
                GameObject chargeFx = (GameObject) Instantiate(chargeCompleteEffect);
                if (doneSfx != null)
                {
                    CoreSystems.SoundManager.PlaySoundEffect(doneSfx, transform.position);
                }
                    
                chargeFx.transform.parent = transform;
                chargeFx.transform.localPosition = Vector3.zero;
            }
        }
        else
        {
            if (!complete && hammerWeapon.ChargeLevel >= 1)
            {
                complete = true;
                GameObject chargeFx = (GameObject)Instantiate(chargeCompleteEffect);
                if (doneSfx != null)
                {
                    CoreSystems.SoundManager.PlaySoundEffect(doneSfx, transform.position);
                }
                chargeFx.transform.parent = transform;
                chargeFx.transform.localPosition = Vector3.zero;
            }
        }
	}

    void FixedUpdate()
    {
    }
}
