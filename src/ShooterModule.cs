/*
 * Gives a Creature a ranged attack against the player. A coroutine from Start polls about every
 * 0.1 seconds. When the player is within range, it casts a ray toward a point near the player. If
 * the nearest hit is a player-faction Creature, directly or through a CollisionDelegator's parent,
 * it starts FireShot. FireShot sends OnFireShot, launches a projectile along the last aim and
 * holds isBusy for reloadTime.
 */
using UnityEngine;
using System.Collections;


public class ShooterModule : MonoBehaviour
{
    public LayerMask raycastLayerMask;
    public AimMode aimMode;

    public GameObject projectilePrefab;
    public float minimumAimDistanceTreshold;
    public float reloadTime;
    public float projectileVelocity;
    public GameObject bulletSpawn;

    public bool correctDirectionWhenAiming;
    
    public bool isBusy;

    Vector3 lastRayStart;
    Vector3 lastRayEnd;
    Ray lastRay;

    private Creature parent;
    private Creature target;

    private bool overrideReloadTime;
    
    /// <summary>
    /// Returns 1 only when the aim point lies more than one unit right of the start; every other
    /// case, a straight vertical aim included, gives -1.
    /// </summary>
    public int lastXDir {
        get {
            return (lastRayEnd.x - lastRayStart.x > 1) ? 1 : -1;
        }
    }
    

    // Use this for initialization
    void Start ()
    {
        parent = gameObject.GetComponent<Creature>();
        StartCoroutine (AimMethod ());
    }
    
    IEnumerator AimMethod ()
    {
        

        // Waits for a player object to exist; the loop below, and so the coroutine, ends once it
        // is gone.
        while (CoreSystems.GameMaster.PlayerObject == null)
        {
            yield return new WaitForSeconds (0.1f);
        }

        while (CoreSystems.GameMaster.PlayerObject != null)
        {
            if (parent.Paused)
            {
                yield return new WaitForSeconds (0.1f);
            } else
            {
                // While hurt, a whole reloadTime passes, then the usual 0.1 seconds, before the
                // next check.
                if (parent.HurtLock)
                {
                    yield return new WaitForSeconds (reloadTime);
                } else
                {
                    if ((transform.position - CoreSystems.GameMaster.PlayerObject.transform.position).magnitude < minimumAimDistanceTreshold)
                    {
                    
                        lastRayStart = transform.position;
                        // Random.Range with ints gives -16..15 here, so successive aim points
                        // spread vertically around the player.
                        lastRayEnd = CoreSystems.GameMaster.PlayerObject.transform.position + new Vector3 (0, Random.Range (-16, 16));
                    
                    
                        if (correctDirectionWhenAiming)
                            this.SendMessage ("OnCorrectDirection", SendMessageOptions.DontRequireReceiver);
                    
                        lastRay = new Ray (lastRayStart, (lastRayEnd - lastRayStart).normalized);
                    
                        RaycastHit hit;
                    
                        // With no hit the collider stays null, and the target from an earlier cast
                        // is kept.
                        Physics.Raycast (lastRay, out hit, 9999, raycastLayerMask.value);
                    
                        if (hit.collider != null)
                        {
                        
                        
                            var hitCreature = hit.collider.gameObject.GetComponent<Creature>();
                            if (hitCreature == null)
                            {
                                var delegator = hit.collider.gameObject.GetComponent<CollisionDelegator>();
                                if (delegator != null && delegator.parent != null)
                                {
                                    hitCreature = delegator.parent.GetComponent<Creature>();
                                }
                            }

                            if (hitCreature != null && hitCreature.creatureFaction == Faction.PLAYER)
                            {
                                target = hitCreature;
                                // A non-player hit clears target, which only changes the gizmo
                                // colour.
                                if (!isBusy && !parent.HurtLock && !overrideReloadTime)
                                {
                                    StartCoroutine ("FireShot");
                                }
                       
                            } else
                            {
                                target = null;
                            }
                        }
                    }
                }
                yield return new WaitForSeconds (0.1f);
            }
        }
        
    }

    public void TriggerShotExternal ()
    {
        LaunchProjectile ();
    }

    public virtual IEnumerator FireShot ()
    {
        
        isBusy = true;
        // JumpAndShoot receives this and starts its jump.
        this.SendMessage ("OnFireShot", SendMessageOptions.DontRequireReceiver);
        LaunchProjectile ();
        yield return new WaitForEndOfFrame ();
        yield return new WaitForEndOfFrame ();
        overrideReloadTime = false;
    
        float counter = 0;
    
        // Counted in frame time: with reloadTime 1 at 60 fps, isBusy stays set about 60 more
        // frames.
        while (counter < reloadTime && !overrideReloadTime)
        {
            counter += Time.deltaTime;
            yield return new WaitForEndOfFrame ();
        }
        
        
        isBusy = false;
    }
    
    /// <summary>
    /// Before any aim both ray points are zero, so the direction is zero.
    /// </summary>
    protected void LaunchProjectile ()
    {
        var speed = (lastRayEnd - lastRayStart).normalized * projectileVelocity;
        
        if (aimMode == AimMode.OnlyX && speed.x == 0)
        {
            return;
        }

        var spawn = transform.position;

        if (bulletSpawn != null)
            spawn = bulletSpawn.transform.position;
        
        var projectileObject = (GameObject)Instantiate (projectilePrefab, spawn, Quaternion.identity);
        
        var projectile = projectileObject.GetComponent<Projectile>();
        
        if (projectile != null)
        {
            projectile.speed = speed;
            
            if (aimMode == AimMode.OnlyX)
            {
                // The vertical part is dropped and the speed rescaled: an aim of (3,4) at velocity
                // 10 becomes (10,0,0), not (6,0,0).
                projectile.speed = new Vector3(projectile.speed.x, 0, 0).normalized * projectileVelocity;
            }
            
            // When speed.x is 0, xDir keeps the prefab's value.
            if (speed.x > 0) projectile.xDir = 1;
            if (speed.x < 0) projectile.xDir = -1;

            projectile.parent = gameObject.GetComponent<Creature>();
        }
    }

    /// <summary>
    /// Green means the last cast found a player, red means it did not, and blue shows hurt in play
    /// mode.
    /// </summary>
    public void OnDrawGizmos ()
    {
        if (target != null)
            Gizmos.color = Color.green;
        else
            Gizmos.color = Color.red;

        if (Application.isPlaying && parent.HurtLock)
            Gizmos.color = Color.blue;


        Gizmos.DrawLine (lastRayStart, lastRayEnd);
        Gizmos.color = Color.black;
        Gizmos.DrawRay (lastRay);
    }
}
