/*
 * A trigger volume that tracks which creatures are inside it and raises events as they arrive and
 * leave. The list is created on the first entry, so Occupants is null until then. Each enter or
 * exit first drops destroyed creatures.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


public class OccupationSensor : MonoBehaviour {

    private List<Creature> occupants;

    #region Events



    public delegate void LostOccupantHandler(Creature creature);

    public event LostOccupantHandler OnLostOccupant;



    public delegate void NewOccupantHandler(Creature creature);

    public event NewOccupantHandler OnNewOccupant;
    #endregion



    public List<Creature> Occupants {
        get {
            return occupants;
        }
    }

    /// <summary>
    /// Null-safe membership test; returns false for a null creature or before any entry.
    /// </summary>
    public bool isOccupiedBy(Creature creature) {
        if (occupants != null && creature != null && occupants.Contains(creature)) {
            return true;
        }
        return false;
    }



    private void clearNulledOccupants() {
        if (occupants != null) {
            List<Creature> cleanedList = new List<Creature>();
            foreach (Creature c in occupants) {
                if (c != null) {
                    cleanedList.Add(c);
                }
            }
            occupants = cleanedList;
        }
    }

    void OnTriggerEnter(Collider other) {
        clearNulledOccupants();
        Creature creature = other.GetComponent<Creature>();
        if (creature != null) {
            if (occupants == null) {
                occupants = new List<Creature>();
            }
            if (!occupants.Contains(creature)) {
                occupants.Add(creature);
                // Raised only when the creature is newly added, not for repeated enter events.
                if (OnNewOccupant != null) {
                    OnNewOccupant(creature);
                }
            }
        }
    }

    void OnTriggerExit(Collider other) {
        clearNulledOccupants();
        Creature creature = other.GetComponent<Creature>();
        if (creature != null) {
            if (occupants != null) {
                occupants.Remove(creature);
                // Raised for each exiting creature once the list exists, even if that creature was
                // not listed.
                if (OnLostOccupant != null) {
                    OnLostOccupant(creature);
                }
            }
        }
    }
}
