/*
 * Holds the world's scene folder and name settings, with read-only properties that expose the
 * starting scene and the entrance index to start from.
 */
using UnityEngine;

public class GameWorld : MonoBehaviour {

    public string mapSceneFolder;
    public string mapSceneName;
    public string levelsFolder;
    public string backgroundsFolder;

    public string startSceneName;
    public int startEntranceIndex;

    public string StartSceneName
    {
        get { return startSceneName; }
    }

    public int StartEntranceIndex
    {
        get { return startEntranceIndex; }
    }
}
