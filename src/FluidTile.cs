/*
 * Fluid settings placed at a body corner. FluidBody reads visuals, sounds, damage timing and
 * ripple and wave tuning from its topLeft tile, and only positions from the other corners.
 */
using UnityEngine;


public class FluidTile : MonoBehaviour {
    public PhysicalMediumType FluidType = PhysicalMediumType.Air;
    public BodyCorner FluidBodyCorner;

    public float DealsDamagePerTimeSeconds = 0.0f;
     
    public GameObject topSprite = null;
    public GameObject sprite = null;
    public GameObject splashDownEffect = null;
    public GameObject splashUpEffect = null;
    public GameObject trailEffectUp = null;
    public GameObject trailEffectDown = null;
    public GameObject[] randomSpawnEffectsTop = null;
    /// <summary>
    /// The PPT chances are out of 1000 per frame, compared against Random.Range(0, 1000).
    /// </summary>
    public float probabilityTopPPT = 0.0f;
    public GameObject[] randomSpawnEffectsBottom = null;
    public float probabilityBottomPPT = 0.0f;
    public GameObject[] randomSpawnEffectsAllOver = null;
    public float probabilityAllOverPPT = 0.0f;

    public AudioClip splashDownSfx = null;
    public AudioClip splashUpSfx = null;
    public float randomWavesFrequencyPartPerThousand = 0.0f;
    public float randomWavesIntensity = 0.0f;


    public float rippleIntensity = 1.0f;
    /// <summary>
    /// Each outward step of a ripple multiplies its intensity by this factor.
    /// </summary>
    public float rippleIntensityFalloff = 0.95f;

    public float rippleDamping = 0.01f;
    public float rippleSpring = 0.01f;
}
