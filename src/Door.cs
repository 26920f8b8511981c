/*
 * Builds a sliding door out of a row of sprite segments, sizes a box collider to cover them, and
 * moves the whole object between an open and a closed position. Start derives the slide direction,
 * spawns the segments and reads the door's stored flag to place it at once. After that, setState,
 * called directly or through KeyChanged, starts the moveDoor coroutine. setState and moveDoor
 * share the moving, time, start and end fields, so a move can be reversed midway without a jump.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;
using System.Xml.Serialization;

public class Door : Mechanic {
    /// <summary>
    /// Builds a per-scene identifier from the door's whole-tile position; a door at tile 3,4 gets
    /// the suffix ".door.3,4".
    /// </summary>
    public string generateKey(string sceneName) {
        return sceneName + ".door." + Position2d();
    }
    public DoorConfiguration DoorConf;
    public GameObject[] Sprites;
    Vector2 dir;
    Vector3 startPos;
    Vector3 endPos;

    BoxCollider boxCollider;

    /// <summary>
    /// Maps a flag state to an open state; when Polarity is set the flag is inverted, so a set flag
    /// closes the door.
    /// </summary>
    private bool convert(bool state ) {
        if (DoorConf.Polarity) {
            return !state;
        }
        else {
            return state;
        } 
    }

    void Start() {
        // Orientation right keeps this default of (1,0); left, up and down give (-1,0), (0,1) and
        // (0,-1).
        int x = 1;
        int y = 0;
        if (DoorConf.Orientation == Orientation.left) {
            x = -1; 
        }
        else if (DoorConf.Orientation == Orientation.up) {
            x = 0;  y = 1;
        }
        else if (DoorConf.Orientation == Orientation.down) {
            x = 0; y = -1;
        }
        dir = new Vector2(x, y);

        GameObject child = null;
        GameObject end = null;
        string name = DoorConf.style.ToString();
        // Picks segment prefabs by name from the configured style: the plain name for body
        // segments and the name plus "_end" for the first segment.
        foreach (GameObject o in Sprites) {
            if (o.name == name) {
                child = o;
            }
            if (o.name == name + "_end") {
                end = o;
            }
        }

        Vector3 firstPosition = Vector3.zero;
        for (int i = 0; i < DoorConf.Length; i++) {
            GameObject ob = null;
            if (i == 0) {
                ob = (GameObject)Instantiate(end);
            } 
            else {
                ob = (GameObject)Instantiate(child);
            }
            ob.transform.parent = this.gameObject.transform;
            // Segments are laid back from the door's origin, one tile apart and opposite to dir;
            // segment 0, the end piece, sits at the origin.
            ob.transform.localPosition = -1 * i * CoreSystems.Constants.TILE_SIZE * dir;
                 
            // Down keeps the prefab's own rotation; right also flips around x.
            if (DoorConf.Orientation == Orientation.left) {
                ob.transform.eulerAngles = new Vector3(0, 0, 90 + 180);
            }
            else if (DoorConf.Orientation == Orientation.up) {
                ob.transform.eulerAngles = new Vector3(0, 0, 90 + 90);
            }
            else if (DoorConf.Orientation == Orientation.right) {
                ob.transform.eulerAngles = new Vector3(180, 0, 90 + 0);
            }
        }

        startPos = this.transform.position;
        // The closed position is Length tiles along dir from the start, so closing slides the row
        // of segments forward by its full length.
        endPos = startPos + new Vector3(dir.x * CoreSystems.Constants.TILE_SIZE * DoorConf.Length, dir.y * CoreSystems.Constants.TILE_SIZE * DoorConf.Length, 0);
        boxCollider = this.gameObject.AddComponent<BoxCollider>();
        boxCollider.size = new Vector3(Mathf.Max(1, Mathf.Abs(dir.x * DoorConf.Length)) * CoreSystems.Constants.TILE_SIZE, Mathf.Max(1, Mathf.Abs(dir.y * DoorConf.Length)) * CoreSystems.Constants.TILE_SIZE, CoreSystems.Constants.TILE_SIZE);
        // Centres the box on the segments; for dir (1,0) and Length 3 the centre x is -3t/2 + t/2
        // = -t, the middle of segments at 0, -t and -2t, where t is TILE_SIZE.
        boxCollider.center = new Vector3(dir.x * DoorConf.Length * CoreSystems.Constants.TILE_SIZE / -2 + (dir.x * (CoreSystems.Constants.TILE_SIZE / 2)), dir.y * DoorConf.Length * CoreSystems.Constants.TILE_SIZE / -2 + (dir.y * (CoreSystems.Constants.TILE_SIZE / 2)), 0);
        // Polarity is overwritten from IsOpen here, so a door configured as open stays open while
        // its flag is unset.
        DoorConf.Polarity = DoorConf.IsOpen;
        isOpen = convert(CoreSystems.GameDataUtil.getFlagState(DoorConf.Key));
       
        moveDoorInstant();
    }
    public void KeyChanged(string key, bool state) {
        if (key == DoorConf.Key) {
            this.setState(state);
        }
    }

    private void moveDoorInstant() {
        this.transform.position = isOpen ?startPos : endPos;
    }


    public bool isOpen = true;
   
    
    public void setState(bool theState) {
        Debug.Log("Door set state -" + convert(theState) + " state was -" + isOpen);
        // Does nothing when the converted state already matches isOpen, so repeated calls with the
        // same value don't restart the motion.
        if (convert(theState) != (isOpen )) {
            this.isOpen = convert(theState);
            if (moving) {
                StopCoroutine("moveDoor");
                currentSpeed = DoorConf.Speed;
                // Reversing midway: with Speed 2 and 0.5 s elapsed, time becomes 1.5 and start and
                // end swap, so Lerp at 1.5/2 returns the point the door had reached, and the trip
                // back takes 0.5 s.
                time = currentSpeed - time;
                start = isOpen ? endPos : startPos;
                end = isOpen ? startPos : endPos;
                StartCoroutine("moveDoor");
            }
            else {
                currentSpeed = DoorConf.Speed;
                start = isOpen ? endPos : startPos;
                end = isOpen ? startPos : endPos;
                time = 0;
                StartCoroutine("moveDoor");
            }
        }
    }

    bool moving = false;
    float time = 0;
    float currentSpeed = 0;
    Vector3 end;
    Vector3 start;

    /// <summary>
    /// Speed is the full travel time in seconds; each fixed step adds fixedDeltaTime to time and
    /// lerps between start and end.
    /// </summary>
    private IEnumerator moveDoor() {
        moving = true;
        Debug.Log("moveDoor state :" + isOpen);
        while (time < currentSpeed) {
            time += Time.fixedDeltaTime;
            this.transform.position = Vector3.Lerp(start, end, time / currentSpeed);
            yield return new WaitForFixedUpdate();
        }
        // Also places the door when Speed is zero or less, since the loop body then never runs.
        this.transform.position = Vector3.Lerp(start, end, 1);
        Debug.Log("moveDoor done ");
        moving = false;
    }
}
