/*
 * Dialogue data: each branch holds one character's sequence of lines, and getBranch picks the
 * branch for a character.
 */
using UnityEngine;

[System.Serializable]
public class DialogueStep {
    public CharacterDialogueName actor;
    public Texture actorIcon;
    public string text;
}

[System.Serializable]
public class DialogueBranch {
    public Character character;
    public DialogueStep[] steps;
}

public class Dialogue : MonoBehaviour {

    public int currentStep;
    public AudioClip music;

    public DialogueBranch[] dialogues;

    public bool addMapMarker;
    public Tile2 markerLocation;

    public float specialTime = 3;

    /// <summary>
    /// A lone branch is returned for any character. Otherwise this returns the first branch for
    /// that character, or null, which an empty array also gives.
    /// </summary>
    public DialogueBranch getBranch(Character character) {
        if (this.dialogues.Length == 1) {
            return dialogues[0];
        }
        foreach (DialogueBranch b in dialogues) {
            if (b.character == character) {
                return b;
            }
        }
        return null;
    }
}
