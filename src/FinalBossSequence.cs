/*
 * Starts the final boss fight when triggered: it makes the boss damageable, enables its movement
 * and projectile modules, and shakes the camera at its position.
 */
using UnityEngine;

public class FinalBossSequence : Sequence
{
    public GameObject boss;
    public AudioClip bossRoar;
    public CameraShakeOnDestruct shakeSettings;

    public override void triggerSequence()
    {
        // Each component is used without a null check, so the boss must carry all three.
        Creature creature = boss.GetComponent<Creature>();
        creature.takesNoDamage = false;

        SimpleMovementModule move = boss.GetComponent<SimpleMovementModule>();
        move.enabled = true;

        SimpleProjectileLauncher launcher = boss.GetComponent<SimpleProjectileLauncher>();
        launcher.enabled = true;

        CoreSystems.PlayerCamera.ShakeCamera(shakeSettings, boss.transform.position);
    }
}
