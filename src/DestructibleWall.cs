/*
 * Breakable walls and the tile lists they clear. A DestructibleWall is either a single tile
 * (CornerType None, using its own fields) or a Root spanning an area, whose settings come from a
 * DestructibleWallConfiguration matched by key in the current area. Start finds that
 * configuration, restores a persisted destroyed flag, builds a collider, and then either explodes
 * silently or registers with the area. Explode marks the wall destroyed, saves the flag when
 * persistent, builds a DestructTilesBean and hands it to GameMaster.DestroyTiles, at once for a
 * single tile or after a delay for a Root, with optional effects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One tile to clear. The constructor sets only the position; the two layer indices start at 0.
/// </summary>
public class DestructedTileData {
    public int layer1TileIndex;
    public int layer2TileIndex;
    public Tile2 tilePosition;

    public DestructedTileData (Tile2 position) {
        this.tilePosition = position;
    }
}

/// <summary>
/// Collects the tiles a destruction clears. After either constructor, tiles may be empty but is
/// never null.
/// </summary>
public class DestructTilesBean {
    public List<DestructedTileData> tiles;

    /**
     * over given area
     */
    public DestructTilesBean (TileClearMode clearMode, Tile2 tilePosition, int width, int height) {
        // Area form: x runs right and y runs down from tilePosition, which is the top-left tile,
        // and the edges in the clear mode's directions are grown by one tile. For example, box
        // over 2x1 from (5,5) adds (4,6), (4,5), (4,4), (5,6), (5,4), (6,6), (6,4), (7,6), (7,5) and
        // (7,4) around (5,5) and (6,5).
        tiles = new List<DestructedTileData>();
        // Which margins to grow, set from clearMode below: four edges and four corner tiles.
        bool triggerLeft = false;
        bool triggerRight = false;
        bool triggerDown = false;
        bool triggerUp = false;
        bool triggerBoxUpLeft = false;
        bool triggerBoxUpRight = false;
        bool triggerBoxDownLeft = false;
        bool triggerBoxDownRight = false;
        switch (clearMode) {
            // Unlisted modes fall through to singleTile and add no margins, leaving only the area
            // itself.
            default:
            case TileClearMode.singleTile:
                break;
            case TileClearMode.box:
                triggerLeft = true;
                triggerRight = true;
                triggerDown = true;
                triggerUp = true;
                triggerBoxUpLeft = true;
                triggerBoxUpRight = true;
                triggerBoxDownLeft = true;
                triggerBoxDownRight = true;
                break;
            case TileClearMode.left:
                triggerLeft = true;
                break;
            case TileClearMode.right:
                triggerRight = true;
                break;
            case TileClearMode.up:
                triggerUp = true;
                break;
            case TileClearMode.down:
                triggerDown = true;
                break;
            case TileClearMode.boxUpLeft:
                triggerLeft = true;
                triggerUp = true;
                triggerBoxUpLeft = true;
                break;
            case TileClearMode.boxUpRight:
                triggerRight = true;
                triggerUp = true;
                triggerBoxUpRight = true;
                break;
            case TileClearMode.boxDownLeft:
                triggerLeft = true;
                triggerDown = true;
                triggerBoxDownLeft = true;
                break;
            case TileClearMode.boxDownRight:
                triggerRight = true;
                triggerDown = true;
                triggerBoxDownRight = true;
                break;
            case TileClearMode.leftright:
                triggerLeft = true;
                triggerRight = true;
                break;
            case TileClearMode.updown:
                triggerUp = true;
                triggerDown = true;
                break;
        }
        // Each area tile is visited once, and width or height 0 gives an empty list. y is negated
        // because it runs down, while +1 on y means up, as the up margin's (0, 1) shows.
        for (int x = 0; x < width; x ++) {
            for (int y = 0; y < height; y ++) {
                // A corner tile is added only at the matching corner of the area, so each appears
                // once. For a 1x1 area all four corner tests hold on the single tile.
                if (x == 0 && y == 0 && triggerBoxUpLeft) {
                    tiles.Add(new DestructedTileData(tilePosition.getModified(x, -y).getModified(-1, 1)));
                }
                if (x == width - 1 && y == 0 && triggerBoxUpRight) {
                    tiles.Add(new DestructedTileData(tilePosition.getModified(x, -y).getModified(+1, 1)));
                }
                if (x == 0 && y == height - 1 && triggerBoxDownLeft) {
                    tiles.Add(new DestructedTileData(tilePosition.getModified(x, -y).getModified(-1, -1)));
                }
                if (x == width - 1 && y == height - 1 && triggerBoxDownRight) {
                    tiles.Add(new DestructedTileData(tilePosition.getModified(x, -y).getModified(+1, -1)));
                }
                // Edge margins are added once per row or column along that edge. A 2x3 box gets 3
                // tiles on each side, 2 above and 2 below, plus 4 corners: 14 margins around 6
                // tiles, 20 in all.
                if (x == 0 && triggerLeft) {
                    tiles.Add(new DestructedTileData(tilePosition.getModified(x, -y).getModified(-1, 0)));
                }
                if (x == width - 1 && triggerRight) {
                    tiles.Add(new DestructedTileData(tilePosition.getModified(x, -y).getModified(+1, 0)));
                }
                if (y == 0 && triggerUp) {
                    tiles.Add(new DestructedTileData(tilePosition.getModified(x, -y).getModified(0, 1)));
                }
                if (y == height - 1 && triggerDown) {
                    tiles.Add(new DestructedTileData(tilePosition.getModified(x, -y).getModified(0, -1)));
                }
                // The area tile itself is added after its margins.
                tiles.Add(new DestructedTileData(tilePosition.getModified(x, -y)));
            }
        }
    }

    /**
     * bean at a single tile
     */ 
    public DestructTilesBean (TileClearMode clearMode, Tile2 tilePosition) {
        // The same shapes for a single tile, without the loop: the tile itself always comes first,
        // then its neighbours, with +1 on y meaning up.
        tiles = new List<DestructedTileData>();
        switch (clearMode) {
            default:
            case TileClearMode.singleTile:
                tiles.Add(new DestructedTileData(tilePosition));
                break;
            case TileClearMode.box:
                // The ring runs left, down-left, down, down-right, right, up-right, up, up-left,
                // giving all nine tiles of the 3x3 block.
                tiles.Add(new DestructedTileData(tilePosition));
                tiles.Add(new DestructedTileData(tilePosition.getModified(-1, 0)));
                tiles.Add(new DestructedTileData(tilePosition.getModified(-1, -1)));
                tiles.Add(new DestructedTileData(tilePosition.getModified(0, -1)));
                tiles.Add(new DestructedTileData(tilePosition.getModified(1, -1)));
                tiles.Add(new DestructedTileData(tilePosition.getModified(1, 0)));
                tiles.Add(new DestructedTileData(tilePosition.getModified(1, 1)));
                tiles.Add(new DestructedTileData(tilePosition.getModified(0, 1)));
                tiles.Add(new DestructedTileData(tilePosition.getModified(-1, 1)));
                break;
            case TileClearMode.left:
                tiles.Add(new DestructedTileData(tilePosition));
                tiles.Add(new DestructedTileData(tilePosition.getModified(-1, 0)));
                break;
            case TileClearMode.right:
                tiles.Add(new DestructedTileData(tilePosition));
                tiles.Add(new DestructedTileData(tilePosition.getModified(1, 0)));
                break;
            case TileClearMode.up:
                tiles.Add(new DestructedTileData(tilePosition));
                tiles.Add(new DestructedTileData(tilePosition.getModified(0, 1)));
                break;
            case TileClearMode.down:
                tiles.Add(new DestructedTileData(tilePosition));
                tiles.Add(new DestructedTileData(tilePosition.getModified(0, -1)));
                break;
            case TileClearMode.boxUpLeft:
                tiles.Add(new DestructedTileData(tilePosition));
                tiles.Add(new DestructedTileData(tilePosition.getModified(0, 1)));
                tiles.Add(new DestructedTileData(tilePosition.getModified(-1, 1)));
                tiles.Add(new DestructedTileData(tilePosition.getModified(-1, 0)));
                break;
            case TileClearMode.boxUpRight:
                tiles.Add(new DestructedTileData(tilePosition));
                tiles.Add(new DestructedTileData(tilePosition.getModified(0, 1)));
                tiles.Add(new DestructedTileData(tilePosition.getModified(1, 1)));
                tiles.Add(new DestructedTileData(tilePosition.getModified(1, 0)));
                break;
            case TileClearMode.boxDownLeft:
                tiles.Add(new DestructedTileData(tilePosition));
                tiles.Add(new DestructedTileData(tilePosition.getModified(0, -1)));
                tiles.Add(new DestructedTileData(tilePosition.getModified(-1, -1)));
                tiles.Add(new DestructedTileData(tilePosition.getModified(-1, 0)));
                break;
            case TileClearMode.boxDownRight:
                tiles.Add(new DestructedTileData(tilePosition));
                tiles.Add(new DestructedTileData(tilePosition.getModified(0, -1)));
                tiles.Add(new DestructedTileData(tilePosition.getModified(1, -1)));
                tiles.Add(new DestructedTileData(tilePosition.getModified(1, 0)));
                break;
            case TileClearMode.leftright:
                tiles.Add(new DestructedTileData(tilePosition));
                tiles.Add(new DestructedTileData(tilePosition.getModified(-1, 0)));
                tiles.Add(new DestructedTileData(tilePosition.getModified(1, 0)));
                break;
            case TileClearMode.updown:
                tiles.Add(new DestructedTileData(tilePosition));
                tiles.Add(new DestructedTileData(tilePosition.getModified(0, -1)));
                tiles.Add(new DestructedTileData(tilePosition.getModified(0, 1)));
                break;
        }
    }
}

public class DestructibleWall : Mechanic
{
    /// <summary>
    /// Area settings for a Root wall, looked up by key in Start. None walls use the loose fields
    /// below instead.
    /// </summary>
    public DestructibleWallConfiguration conf;
    public BodyCorner CornerType;
    public DestructionType requiredDestruction;
    public TileClearMode clearMode;
    public PersistenceMode persistenceMode;
    public GameObject DestructionEffectPrefab;
    BoxCollider boxCollider;
    /// <summary>
    /// Set by Explode, and loaded in Start for persistent walls. DestructiveCollisionCache and
    /// Destructive skip walls where it is true.
    /// </summary>
    public bool destroyed;
    public int doesDamageOnTouch = 0;
    public GameObject wallScannerEffect;


	public DestructionType RequiredDestruction { 
		get {
			// Any CornerType other than Root reads the wall's own field.
			if (CornerType == BodyCorner.Root) {
				return conf.requiredDestruction;
			} else if (CornerType == BodyCorner.None) {
				return requiredDestruction;
			} else {
				return requiredDestruction;
			}
		}
	}

    /// <summary>
    /// Key for the persisted destroyed flag: the scene name, ".destructiblewall." and Position2d().
    /// For a Root it must also equal the Key stored in the area configuration, or Start finds no
    /// conf.
    /// </summary>
    public string generateKey (string sceneName) {
        return sceneName + ".destructiblewall." + Position2d();
    }

    void Start() {
        this.gameObject.layer = CoreSystems.DestructibleWallsLayer;

        string sceneName = CoreSystems.GameMaster.CurrentArea.SceneName;
        string key = generateKey(sceneName);

        if (CornerType == BodyCorner.Root) {
            // The first configuration with a matching key wins. If none matches, conf keeps
            // whatever was assigned before Start.
            foreach (DestructibleWallConfiguration d in CoreSystems.GameMaster.CurrentArea.Mechanics.destructibleWalls) {
                if (d.Key == key) {
                    conf = d;
                    break;
                }
            }
        }

        // LOAD STATUS
        if ((CornerType == BodyCorner.Root && conf.persistenceMode == PersistenceMode.Persistent) ||
            (CornerType == BodyCorner.None && persistenceMode == PersistenceMode.Persistent)) {
            // Only persistent walls load the flag; other walls keep the destroyed value they
            // already have.
            destroyed = CoreSystems.GameDataUtil.getFlagState(key);
        }

        // Only None and Root walls get a collider here. A None wall gets a one-tile cube. A Root
        // gets a box built from the three corner markers, sized after calculateSize runs, in the
        // same order OnDrawGizmos uses.
        if (CornerType == BodyCorner.None) {
            boxCollider = this.gameObject.AddComponent<BoxCollider>();
            boxCollider.isTrigger = false;
            boxCollider.size = new Vector3(CoreSystems.Constants.TILE_SIZE, CoreSystems.Constants.TILE_SIZE, CoreSystems.Constants.TILE_SIZE);
        } else if (CornerType == BodyCorner.Root) {
            calculateSize(conf.topLeft.transform.position, conf.topRight.transform.position, conf.bottomRight.transform.position);
            boxCollider = this.gameObject.AddComponent<BoxCollider>();
            boxCollider.isTrigger = false;
            boxCollider.size = calculateColliderSize();
            boxCollider.center = this.calculateColliderCenter();
        }

        // A wall already destroyed is exploded with no effects so that its tiles are cleared again
        // on load, and it is never registered with the area.
        if (destroyed) {
            Explode(true);
        } else {
            CoreSystems.GameMaster.CurrentArea.AddDestructibleWall(this);
        }
    }

    public void Explode(bool noEffects) {
        // The collider becomes a trigger instead of being removed, so a Root object stays in place
        // but no longer collides solidly.
        boxCollider.isTrigger = true;
        // destroyed is set before the save below so the stored flag is true.
        destroyed = true;

        CoreSystems.GameMaster.CurrentArea.RemoveDestructibleWall(this);

        // SAVE STATUS
        if ((CornerType == BodyCorner.Root && conf.persistenceMode == PersistenceMode.Persistent) ||
            (CornerType == BodyCorner.None && persistenceMode == PersistenceMode.Persistent)) {
            string sceneName = CoreSystems.GameMaster.CurrentArea.SceneName;
            string key = generateKey(sceneName);

            CoreSystems.GameDataUtil.setFlagState(key, destroyed);
        }

        if (CornerType == BodyCorner.None) {
            // A single wall clears its tiles at once, spawns the effect on every cleared tile
            // unless noEffects is set, and destroys its own object.
            DestructTilesBean bean = new DestructTilesBean(clearMode, Position2dTile());
            CoreSystems.GameMaster.DestroyTiles(bean);
            if (!noEffects && DestructionEffectPrefab != null) {
                foreach (DestructedTileData d in bean.tiles) {
                    Instantiate(DestructionEffectPrefab, d.tilePosition.getWorldPosition(-1f), Quaternion.identity);
                }
            }
            Destroy(this.gameObject);
        } else if (CornerType == BodyCorner.Root) {
            // fire destruction data
            DestructTilesBean bean = new DestructTilesBean(conf.clearMode, Position2dTile(), tilesWidth, tilesHeight);
            // A Root keeps its object. Its tiles are cleared after conf.destructionDelay, while
            // its effects start straight away with their own random delays.
            StartCoroutine(DelayedDestruction(bean));
            // generate effects
            if (!noEffects) {
                TriggerDestructionEffect(bean);
            }
        }
    }

    public void OnDrawGizmos() {
        // Draws only when the top-left marker exists, showing the area the Root collider covers.
        if (CornerType == BodyCorner.Root &&
            conf.topLeft != null && conf.topLeft.transform != null) {
            calculateSize(conf.topLeft.transform.position, conf.topRight.transform.position, conf.bottomRight.transform.position);
            Gizmos.color = Color.red;
            Gizmos.DrawWireCube(this.gameObject.transform.position + this.calculateColliderCenter(), this.calculateColliderSize());
        }
    }

    private void TriggerDestructionEffect (DestructTilesBean destructBean) {
        foreach (DestructedTileData d in destructBean.tiles) {
            // Random.Range(0, 10) on ints gives 0 to 9. An effectDensity of 0.3 therefore passes
            // for 0, 1 and 2, a 30% chance per tile; 1 or more picks every tile, and 0 or less
            // picks none.
            if (Random.Range(0, 10) < conf.effectDensity * 10f) {
                StartCoroutine(delayedEffect(d.tilePosition.getWorldPosition(-1f)));
            }
        }
    }

    public IEnumerator DelayedDestruction (DestructTilesBean destructBean) {
        // WaitForSeconds counts scaled game time.
        yield return new WaitForSeconds(conf.destructionDelay);

        CoreSystems.GameMaster.DestroyTiles(destructBean);
    }

    private IEnumerator delayedEffect (Vector3 position) {
        // The float Random.Range picks a delay between effectDelayMin and effectDelayMax, so
        // effects on different tiles appear at staggered times. If no DestructionEffect is set,
        // nothing spawns.
        yield return new WaitForSeconds(Random.Range(conf.effectDelayMin, conf.effectDelayMax));

        if (conf.DestructionEffect != null) {
            Instantiate(conf.DestructionEffect, position, Quaternion.identity);
        }
    }
}
