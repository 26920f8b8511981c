/*
 * Serializable settings for a gold gate: required gold, sign and effect objects, linked keys and
 * sounds.
 */
using System;
using UnityEngine;

[System.Serializable]
public class GoldGateSettings {
    public bool isInactive;
    public int requiredGold;
    public GameObject goldSign;
    public GameObject particleEffect;
    public string[] connectedKeys;
    public AudioClip denySound;
    public AudioClip acceptSound;
}
