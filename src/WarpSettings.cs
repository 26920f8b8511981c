/*
 * Serializable warp settings: effect objects and sounds for leaving and arriving, a delay,
 * optional shake and fade, a target scene name and entrance index, and a sequence.
 */
using UnityEngine;

[System.Serializable]
public class WarpSettings
{
    public GameObject warpEffect;
    public AudioClip warpSfx;
    public float delay;

    public bool shake = false;
    public bool fade = false;
    public int fadeTimeInFrames;
    public FadeType fadeType;

    public CameraShakeOnDestruct shakeParams;

    public bool isTeleporterRoom = false;

    public string sceneName;
    public int entranceIndex;

    public GameObject spawnEffect;
    public AudioClip spawnSfx;

    public Sequence sequence;
}
