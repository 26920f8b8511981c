/*
 * Runs an intro cutscene in three timed phases from one coroutine. For flashTime seconds it spawns
 * random electrify effects on the NPCs. It then hides each NPC and puts a flash and a physics
 * energy ball in its place. For spiralingTime seconds after that it pulls the balls toward
 * targetObject with a growing force. isDone is set after the pull phase, but the coroutine keeps
 * pulling the balls and raising their drag for as long as it runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class IntroSequence : Sequence
{
    public GameObject[] npcs;
    public float flashTime = 2f;
    public float spiralingTime = 5f;
    public GameObject electrifyEffectPrefab;
    public GameObject flashEffect;
    public GameObject energyBallPrefab;
    public AudioClip electrifySound;
    public AudioClip flashSound;
    public GameObject targetObject;
    public CameraShakeOnDestruct shakeParams;
    public Dialogue panicDialog;

    public GameObject timeVortexEffectPrefab;
    public GameObject timeVortexLocation;

    public override void triggerSequence()
    {
        StartCoroutine(StartSequence());
    }

    IEnumerator StartSequence()
    {
        Instantiate(timeVortexEffectPrefab, timeVortexLocation.transform.position, Quaternion.identity);
        CoreSystems.SoundManager.PlaySoundEffect(electrifySound, targetObject.transform.position);
        float flashTimer = 0f;
        while (flashTimer < flashTime)
        {
            flashTimer += Time.deltaTime;
            foreach (GameObject npc in npcs)
            {

                // Each NPC has a 2% chance per frame; over 2 seconds at 60 fps that is about 2.4
                // effects each.
                if (Random.Range(0, 100) < 2)
                {
                    Instantiate(electrifyEffectPrefab, npc.transform.position + new Vector3(0,0,-1), Quaternion.identity);
                }
            }
            yield return new WaitForEndOfFrame();
        }
        CoreSystems.PlayerCamera.ShakeCamera(shakeParams, targetObject.transform.position);
        CoreSystems.SoundManager.PlaySoundEffect(flashSound, targetObject.transform.position);
        CoreSystems.GameMaster.displaySpecialDialog(panicDialog);
        List<Rigidbody> energyBalls = new List<Rigidbody>();
        foreach (GameObject npc in npcs)
        {
            // A deactivated object's transform keeps its position, so the flash and the energy
            // ball still spawn where the NPC stood.
            npc.gameObject.SetActive(false);
            Instantiate(flashEffect, npc.transform.position + new Vector3(0, 0, -1), Quaternion.identity);
            GameObject energyBall = (GameObject)Instantiate(energyBallPrefab, npc.transform.position + new Vector3(0, 0, -1), Quaternion.identity);
            Rigidbody body = energyBall.GetComponent<Rigidbody>();
            // The random ±1 sign gives each ball an initial up or down push of 25 before the pull
            // starts.
            float polarity = 1;
            if (Random.Range(0, 100) < 50)
                polarity = -1;
            body.AddForce(Vector3.up * polarity * 25);
            energyBalls.Add(body);
        }
        float spiralTimer = 0f;
        while (spiralTimer < spiralingTime)
        {
            spiralTimer += Time.deltaTime;
            foreach (Rigidbody energyBall in energyBalls)
            {
                Vector3 direction = targetObject.transform.position - energyBall.transform.position;
                // The pull grows with elapsed time: at spiralTimer 2.5 and deltaTime 0.016 it is
                // 2.5 × 0.016 × 100 = 4 toward the target.
                energyBall.AddForce((direction.normalized * spiralTimer * Time.deltaTime) * 100f);
            }
            yield return new WaitForEndOfFrame();
        }
        // isDone is raised here so the caller can move on while the loop below keeps running.
        isDone = true;

        while(true)
        {
            foreach (Rigidbody energyBall in energyBalls)
            {
                Vector3 direction = targetObject.transform.position - energyBall.transform.position;
                // spiralTimer stays at its final value, so the pull strength stops growing while
                // drag rises by 0.01 each frame, slowing the balls more and more.
                energyBall.AddForce((direction.normalized * spiralTimer * Time.deltaTime) * 100f);
                energyBall.drag = energyBall.drag + 0.01f;
            }
            yield return new WaitForEndOfFrame();
        }
    }
}
