/*
 * Marks an entrance spot by index.
 */
using UnityEngine;


[System.Serializable]
public class EntranceArea : UIComponent {
    public int EntranceAreaIndex;
}
