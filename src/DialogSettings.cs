/*
 * Holds dialog textures and prefabs. GrabTexture returns the first texture whose asset name
 * matches exactly, or logs a warning and returns null.
 */
using UnityEngine;

public class DialogSettings : MonoBehaviour {
    public Texture2D[] Textures;
    public GameObject[] DialogPrefabs;

    public Texture2D GrabTexture(string name)
    {
        foreach (Texture2D texture in Textures)
        {
            if (texture.name == name)
                return texture;
        }
        Debug.LogWarning("Found no texture for name:" + name);
        return null;
    }
}
