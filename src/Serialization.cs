/*
 * Serializable data classes for level setup. FlagListener sets its connected flags once all its
 * own flags are set. The configuration classes hold per-object settings for buttons, doors and
 * destructible walls.
 */
using System;
using UnityEngine;


using System.Collections.Generic;

[System.Serializable]
public class FlagListener {
    public List<string> flags;
    public List<GameObject> ConnectedTo;
    public List<string> ConnectedKeys;
    
    
    public bool ContainsKey(string key) {
        foreach (string k in flags) {
            if (k == key) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// An all-of check that stops at the first unset flag; an empty flags list counts as satisfied.
    /// Only connected keys not yet set are raised, so repeated calls don't repeat FlagChanged.
    /// </summary>
    public void CheckFlagListener() {
        bool groupFlagState = true;
        foreach (string k in flags) {
            bool flagState = CoreSystems.GameDataUtil.getFlagState(k);
            if (!flagState) {
                groupFlagState = false;
                break;
            }
        }
        

        if (groupFlagState) {
            foreach (string flag in ConnectedKeys) {
                bool flagState = CoreSystems.GameDataUtil.getFlagState(flag);
                if (!flagState) {
                    CoreSystems.GameMaster.FlagChanged(flag, true);
                }
            }
        }
    }
}

[System.Serializable]
public class ButtonConfiguration {
    public Button Obj;
    public string Key;
    public ButtonType ButtonType;
    public Element RequireElement;
    public float TimeInSeconds;
    public bool State;

    public List<GameObject> ConnectedTo;
    public List<string> ConnectedKeys;
}



[System.Serializable]
public class DoorConfiguration {

    public Door Obj;
    public string Key;
    /// <summary>
    /// Door uses Speed as the travel time in seconds and Length as the segment count; Door.Start
    /// overwrites Polarity with IsOpen.
    /// </summary>
    public float Speed;
    public int Length;
    public Orientation Orientation;
    public DoorStyle style;
    public bool IsOpen;
    public bool Polarity;
}

[System.Serializable]
public class DestructibleWallConfiguration {
    public string Key;
    public DestructionType requiredDestruction;
    public TileClearMode clearMode;
    public PersistenceMode persistenceMode;
    public DestructibleWall topLeft;
    public DestructibleWall topRight;
    public DestructibleWall bottomRight;
    public float destructionDelay = 0.5f;
    public GameObject DestructionEffect;
    public float effectDelayMin;
    public float effectDelayMax = 0.8f;
    public float effectDensity = 0.4f;
}
