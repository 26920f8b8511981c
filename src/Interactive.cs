/*
 * Tracks the player creature inside sensor1 and links the two both ways. A player entering becomes
 * occupant and gets this object as its CurrentInteractive. When that same creature leaves, both
 * links are cleared. Non-player creatures are ignored.
 */
using UnityEngine;


public class Interactive : MonoBehaviour {
    public OccupationSensor sensor1;

    public Creature occupant = null;
	

	
	// Use this for initialization
	void Start () {
        this.sensor1.OnNewOccupant += HandleSensor1OnNewOccupant;
        this.sensor1.OnLostOccupant += HandleSensor1OnLostOccupant;
 	}

    void HandleSensor1OnLostOccupant(Creature creature)
    {
        if (creature == this.occupant)
        {
            this.occupant.CurrentInteractive = null;
            this.occupant = null;
        }
    }

    void HandleSensor1OnNewOccupant(Creature creature)
    {
        if (creature.creatureFaction == Faction.PLAYER)
        {
            this.occupant = creature;
            this.occupant.CurrentInteractive = this;
        }
    }
}
