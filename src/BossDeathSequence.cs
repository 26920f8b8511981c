/*
 * Plays a boss death. It detaches the sprite from the boss object and destroys the boss, then a
 * coroutine drops the sprite along fallVector for deathTime seconds while spawning random
 * explosions with sound and camera shake. It ends with a final burst, a death particle effect and
 * the sprite's removal. Last of all it sets isDone, so whatever polls the Sequence can continue.
 */
using UnityEngine;
using System.Collections;

public class BossDeathSequence : Sequence {
    public Vector3 fallVector;
    public float deathTime;
    public GameObject bossObject;
    public GameObject bossSpriteObject;
    public CameraShakeOnDestruct shake;
    public GameObject explosionPrefab;
    public GameObject dieEffect;

    public AudioClip[] explosionAudioClips;
    public AudioClip deathAudioClip;

    public GameObject deathParticleEffect;
    public bool debugStartOnAwake;

	// Use this for initialization
	void Start () {
        if (debugStartOnAwake)
            triggerSequence();
	}

    public override void triggerSequence()
    {
        // Unparenting first keeps the sprite alive when bossObject is destroyed on the next line,
        // because a child would be destroyed along with it.
        bossSpriteObject.transform.parent = null;
        Destroy(bossObject);
        StartCoroutine(DeathSequence());
    }

    IEnumerator DeathSequence()
    {
        GameObject dieFx = (GameObject) Instantiate(dieEffect);
        dieFx.transform.parent = bossSpriteObject.transform;
        dieFx.transform.localPosition = new Vector3(0, 0, 2);
        float counter = 0;
        int frameCounter = 0;
        while (counter < deathTime)
        {
            counter += Time.deltaTime;
            bossSpriteObject.transform.position += Time.deltaTime * fallVector;

            // An explosion fires on a random 10% of frames, or once frameCounter passes 10, so at
            // most 11 frames pass without one.
            if (Random.Range(0,100) < 10 || frameCounter > 10)
            {
                CoreSystems.SoundManager.PlaySoundEffect(explosionAudioClips, bossSpriteObject.transform.position);
                // The offsets are skewed: x runs from -18 to 30 and y from -48 to 48, with z
                // shifted by -2.
                Instantiate(explosionPrefab, bossSpriteObject.transform.position + new Vector3(Random.Range(-18f, 30f), Random.Range(-48f, 48f), -2), Quaternion.identity);
                CoreSystems.PlayerCamera.ShakeCamera(shake, bossSpriteObject.transform.position);
                frameCounter = 0;
            }
            else
            {
                frameCounter++;
            }
            yield return new WaitForEndOfFrame();
        }

        for (int i = 0; i < 3; i++)
        {
            Instantiate(explosionPrefab, bossSpriteObject.transform.position + new Vector3(Random.Range(-18f, 30f), Random.Range(-48f, 48f), -2), Quaternion.identity);
        }

        Instantiate(deathParticleEffect, bossSpriteObject.transform.position, Quaternion.identity);
        CoreSystems.PlayerCamera.ShakeCamera(shake, bossSpriteObject.transform.position);
        Destroy(bossSpriteObject);
        // Unity's Destroy takes effect at the end of the frame, so the sprite's position is still
        // readable here.
        CoreSystems.SoundManager.PlaySoundEffect(deathAudioClip, bossSpriteObject.transform.position);
        isDone = true;
    }
}
