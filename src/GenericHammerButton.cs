/*
 * Holds a tk2d sprite and a linked Mechanic; it defines no behaviour.
 */
using UnityEngine;

public class GenericHammerButton : MonoBehaviour {

    public tk2dSprite sprite;
    public Mechanic trigger;

    

}
