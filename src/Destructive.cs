using UnityEngine;

/// <summary>
/// Base for anything that can break destructible walls, either on contact or when Explode is
/// called.
/// </summary>
public abstract class Destructive : MonoBehaviour {
    public DestructionMode destructionMode;
    public DestructionType destructionType;
    public int damage;

    public DestructiveCollisionCache collisionCache;

    protected abstract void destruct();

    public abstract void HitCreature (Creature creature);

    public abstract void HitBreakableCrystal (BreakableCrystal c);

    public abstract void HitSpikeBall (SpikeBall spikeBall);

    public abstract Faction getFaction ();

    // Use this for initialization
    void Start () {
        this.collisionCache.parent = this;
    }

    /// <summary>
    /// Breaks every intact wall near the blast whose requirement is None or matches this
    /// destructionType.
    /// </summary>
    public void Explode () {
        if (this.collisionCache == null) {
            return;
        }

        foreach (DestructibleWall d in this.collisionCache.CurrentCloseDestructibles) {
            if (!d.destroyed && (d.RequiredDestruction == DestructionType.None || d.RequiredDestruction == this.destructionType)) {
                d.Explode(false);
            }
        }
    }
}
