/*
 * Drives a level button whose on/off state is read at Start from the game-data flag under
 * ButtonConfig.Key and is sent out through setConnectedFlags whenever it changes. Toggle, Switch
 * and TimedButton types change state through Toggle. Toggle first applies a real-time press
 * interval, then the timed jam, then the element requirement. Slot types instead build a child
 * trigger sensor and turn on when the player walks in carrying the matching fetch item. Each state
 * change ends in UpdateVisualState, which swaps the child sprite, so currSpr exists once Start has
 * run; the effect spawns in Toggle rely on it.
 */
using UnityEngine;
using System.Collections;

public class Button : Mechanic {

    public ButtonConfiguration ButtonConfig;
    /// <summary>
    /// Candidate sprite prefabs. UpdateVisualState picks the first whose name equals the composed
    /// sprite name, so names must match exactly, case included.
    /// </summary>
    public GameObject[] Sprites;
    private BoxCollider boxCollider;
    private GameObject currSpr;
    private GameObject occupationSensor;

    public AudioClip toggleOnSound;
    public AudioClip toggleOffSound;
    public AudioClip denySound;
    public GameObject ActivationEffectPrefab;
    public GameObject DenyEffectPrefab;

    public ButtonVisualState visualState;
    public Orientation orientation;

    /// <summary>
    /// On/off state. A TimedButton always starts off, because Start loads the flag only for the
    /// other four types.
    /// </summary>
    private bool state;
    /// <summary>
    /// True only while the TimedButton coroutine waits; during that time Toggle denies every press.
    /// </summary>
    private bool timeLock;
    private float lastToggleTimeLock;
    /// <summary>
    /// Real-time stamp of the last press that passed the interval check; it starts at 0.
    /// </summary>
    private float lastToggle;
    private OccupationSensor sensor;
    public GameObject batteryActivationEffectPrefab;

    /// <summary>
    /// Composes the scene name, the literal ".button." and the text of Position2d(). Start and
    /// setConnectedFlags use ButtonConfig.Key instead.
    /// </summary>
    public string generateKey (string sceneName) {
        return sceneName + ".button." + Position2d();
    }

    // Use this for initialization
    void Start () {
        if (ButtonConfig.ButtonType == ButtonType.Switch ||
            ButtonConfig.ButtonType == ButtonType.SlotBattery ||
            ButtonConfig.ButtonType == ButtonType.SlotPowerCrystal ||
            ButtonConfig.ButtonType == ButtonType.Toggle) {
            state = CoreSystems.GameDataUtil.getFlagState(ButtonConfig.Key);
        }

        if (ButtonConfig.ButtonType == ButtonType.SlotBattery || ButtonConfig.ButtonType == ButtonType.SlotPowerCrystal) {
            // Slot buttons get a child trigger sensor of 10 by 10 by 16 units, centred 16 units up
            // the local y axis, which reports arrivals to HandleSensorOnNewOccupant.
            GameObject sensorObject = new GameObject();
            sensorObject.name = "Sensor";
            BoxCollider area = sensorObject.AddComponent<BoxCollider>();
            area.size = new Vector3(10f, 10f, 16f);
            area.center = new Vector3(0, 16f, 0);
            area.isTrigger = true;

            sensor = sensorObject.AddComponent<OccupationSensor>();
            sensor.OnNewOccupant += HandleSensorOnNewOccupant;

            sensorObject.transform.parent = gameObject.transform;
            sensorObject.transform.localPosition = Vector3.zero;
        }
        // A power crystal slot gets no solid one-tile cube of its own; every other type does.
        if (ButtonConfig.ButtonType != ButtonType.SlotPowerCrystal) {
            boxCollider = gameObject.AddComponent<BoxCollider>();
            boxCollider.isTrigger = false;
            boxCollider.size = new Vector3(CoreSystems.Constants.TILE_SIZE, CoreSystems.Constants.TILE_SIZE, CoreSystems.Constants.TILE_SIZE);
        }


        // Runs last so the first sprite reflects the loaded state.
        UpdateVisualState();
    }

    void HandleSensorOnNewOccupant (Creature creature)
    {
        // Acts only for a player-faction creature, only while the slot is still off, and only when
        // a fetch item is carried. A non-matching item leaves both the slot and the item
        // unchanged.
        if(creature.creatureFaction == Faction.PLAYER
            && state == false && CoreSystems.GameDataUtil.IsCarryingFetchItem() == true) {
            PowerupConfiguration carriedItem = CoreSystems.GameDataUtil.CarriedFetchItem();
            if(ButtonConfig.ButtonType == ButtonType.SlotBattery && carriedItem.PowerupType == PowerupType.battery) {
                // The battery effect spawns 5 units back on z from the button; a power crystal
                // gets no extra effect here.
                GameObject.Instantiate(this.batteryActivationEffectPrefab, transform.position + new Vector3(0, 0, -5), Quaternion.identity);
                triggerByFetchItem();
            } else if(
                ButtonConfig.ButtonType == ButtonType.SlotPowerCrystal && carriedItem.PowerupType == PowerupType.powercrystal) {
                triggerByFetchItem();
            }
        }
    }

    void triggerByFetchItem() {
        // state is set before setConnectedFlags so the connected keys receive true. The carried
        // item is cleared from game data and removed from the player only after the slot has
        // turned on.
        state = true;
        CoreSystems.SoundManager.PlaySoundEffect(toggleOnSound, transform.position);
        setConnectedFlags();
        UpdateVisualState();
        CoreSystems.GameDataUtil.ClearCarriedFetchItem();
        CoreSystems.GameMaster.RemoveFetchItemFromPlayer();
    }

    void OnDrawGizmos() {
        // Editor aid: draws a green line to each connected object, and a red 16-unit sphere on the
        // button for every empty entry in ConnectedTo.
        foreach (GameObject g in ButtonConfig.ConnectedTo) {
            if(g != null) {
                Gizmos.color = Color.green;
                Gizmos.DrawLine(this.transform.position, g.transform.position);
            } else {
                Gizmos.color = Color.red;
                Gizmos.DrawSphere(this.transform.position, 16f);
            }
        }
    }

    void UpdateVisualState() {
        if (currSpr != null) {
            Destroy(currSpr);
        }

        if (state) {
            visualState = ButtonVisualState.active;
        } else {
            visualState = ButtonVisualState.passive;
        }

        GameObject targetSprite = null;

        // Example: a SlotBattery that is on looks for "slotbatteryactive". Other types use the
        // orientation name plus "active" or "passive". A required element then appends its enum
        // name.
        string targetSpriteName = orientation.ToString() + visualState.ToString();

        if(ButtonConfig.ButtonType == ButtonType.SlotBattery || ButtonConfig.ButtonType == ButtonType.SlotPowerCrystal) {
            targetSpriteName = ButtonConfig.ButtonType.ToString().ToLower() + visualState.ToString();
        }

        if (ButtonConfig.RequireElement != Element.none) {
            targetSpriteName += ButtonConfig.RequireElement.ToString();
        }

        // Each combination of type or orientation, state and element needs a sprite in Sprites
        // with exactly that name.
        foreach (GameObject sprite in Sprites) {
            if (sprite.name == targetSpriteName) {
                targetSprite = sprite;
                break;
            }
        }

        currSpr = (GameObject)GameObject.Instantiate(targetSprite);
        currSpr.transform.parent = transform;
        currSpr.transform.localPosition = Vector3.zero;
    }

    public void Toggle(Element activatorElement) {
        // 1. allow toggle interval
        if(Time.realtimeSinceStartup > lastToggle + CoreSystems.Constants.BUTTON_TOGGLE_LOCK_TIME) {
            // The interval is checked before the jam and element checks, so a press that is denied
            // later still restarts it. Example with a lock time of 0.5: presses at 10.0 and 10.6
            // get through, while one at 10.3 is ignored silently.
            lastToggle = Time.realtimeSinceStartup;
        } else {
            return;
        }
        // 2. is button temporarily jammed?
        if (timeLock) {
            // While a timed press runs, every press is denied with a sound and an effect, and none
            // changes state.
            CoreSystems.SoundManager.PlaySoundEffect(denySound, transform.position);
            if(DenyEffectPrefab != null) {
                Instantiate(DenyEffectPrefab, currSpr.transform.position, Quaternion.identity);
            }
            return;
        }
        // 3. is activator correct element?
        if (ButtonConfig.RequireElement != Element.none && activatorElement != ButtonConfig.RequireElement) {
            // Element.none accepts any activator; otherwise the activator's element must match
            // exactly.
            CoreSystems.SoundManager.PlaySoundEffect(denySound, transform.position);
            if(DenyEffectPrefab != null) {
                Instantiate(DenyEffectPrefab, currSpr.transform.position, Quaternion.identity);
            }
            return;
        }
        if (ButtonConfig.ButtonType == ButtonType.Toggle) {
            // 4.a. toggle button
            if (state) {
                // A toggle flips both ways and reports every change; the activation effect plays
                // only when it turns on.
                state = false;
                CoreSystems.SoundManager.PlaySoundEffect(toggleOffSound, transform.position);
            } else {
                state = true;
                CoreSystems.SoundManager.PlaySoundEffect(toggleOnSound, transform.position);
                if(ActivationEffectPrefab != null) {
                    Instantiate(ActivationEffectPrefab, currSpr.transform.position, Quaternion.identity);
                }
            }
            setConnectedFlags();
        } else if (ButtonConfig.ButtonType == ButtonType.Switch) {
            // 4.b. switch button
            if (!state) {
                // A switch only turns on here. Any press after that is denied and returns before
                // the sprite refresh.
                state = true;
                CoreSystems.SoundManager.PlaySoundEffect(toggleOnSound, transform.position);
                if(ActivationEffectPrefab != null) {
                    Instantiate(ActivationEffectPrefab, currSpr.transform.position, Quaternion.identity);
                }
                setConnectedFlags();
            } else {
                CoreSystems.SoundManager.PlaySoundEffect(denySound, transform.position);
                if(DenyEffectPrefab != null) {
                    Instantiate(DenyEffectPrefab, currSpr.transform.position, Quaternion.identity);
                }
                return;
            }
        } else if (ButtonConfig.ButtonType == ButtonType.TimedButton) {
            // 4.c. timed button
            if (!state) {
                // Presses while a timed button is on are already stopped by timeLock. The
                // coroutine does its own on and off updates.
                StartCoroutine(TimedButton());
            }
        }

        // Slot types match no branch above, so a press that passes the checks only rebuilds the
        // sprite.
        UpdateVisualState();
    }

    /// <summary>
    /// Turns the button on, jams it and reports true. After ButtonConfig.TimeInSeconds it turns the
    /// button off, unjams it and reports false. WaitForSeconds counts scaled game time, unlike the
    /// real-time press interval.
    /// </summary>
    IEnumerator TimedButton() {
        CoreSystems.SoundManager.PlaySoundEffect(toggleOnSound, transform.position);
        state = true;
        timeLock = true;
        lastToggleTimeLock = Time.realtimeSinceStartup;
        setConnectedFlags();
        UpdateVisualState();

        yield return new WaitForSeconds(ButtonConfig.TimeInSeconds);
        CoreSystems.SoundManager.PlaySoundEffect(toggleOffSound, transform.position);
        state = false;
        timeLock = false;
        setConnectedFlags();
        UpdateVisualState();
    }

    void setConnectedFlags () {
        // Sends the current state to each connected key, then to the button's own Key, which is
        // the key Start reads back with getFlagState.
        foreach (string key in ButtonConfig.ConnectedKeys) {
            CoreSystems.GameMaster.FlagChanged(key, state);
        }

        CoreSystems.GameMaster.FlagChanged(ButtonConfig.Key, state);
    }

}
