/*
 * Base for level mechanics. It converts world positions to whole-tile coordinates and computes
 * tile size and box collider geometry for multi-tile pieces. It also offers a Trigger hook for
 * hammer hits that does nothing unless overridden.
 */
using UnityEngine;

public class Mechanic : MonoBehaviour {
    protected int tilesWidth;
    protected int tilesHeight;

    public string Position2d() {
        // Casting to int truncates toward zero, so 2.7 tiles gives 2 and -0.5 tiles gives 0.
        return ("" + (int)(this.gameObject.transform.position.x / CoreSystems.Constants.TILE_SIZE) +
            "," + (int)(this.gameObject.transform.position.y / CoreSystems.Constants.TILE_SIZE));
    }

    public Tile2 Position2dTile() {
        return new Tile2((int)(this.gameObject.transform.position.x / CoreSystems.Constants.TILE_SIZE),
            (int)(this.gameObject.transform.position.y / CoreSystems.Constants.TILE_SIZE));

    }

    protected void calculateSize(Vector3 topLeft, Vector3 topRight, Vector3 bottomRight) {
        int xStart = (int)(topLeft.x / CoreSystems.Constants.TILE_SIZE);
        int xEnd = (int)(topRight.x / CoreSystems.Constants.TILE_SIZE);
        int yStart = (int)(topLeft.y / CoreSystems.Constants.TILE_SIZE);
        int yEnd = (int)(bottomRight.y / CoreSystems.Constants.TILE_SIZE);
        // Inclusive tile counts: corners at tile x 2 and 4 give width 3; y falls downward, so top
        // 5 and bottom 3 give height 3.
        tilesWidth = ((xEnd - xStart) + 1);
        tilesHeight = ((yStart - yEnd) + 1);
    }

    protected Vector3 calculateColliderCenter() {
        return new Vector3(
         -1 * CoreSystems.Constants.TILE_SIZE / 2 + this.tilesWidth * CoreSystems.Constants.TILE_SIZE / 2,
         ( CoreSystems.Constants.TILE_SIZE / 2) + -1 * (this.tilesHeight * CoreSystems.Constants.TILE_SIZE) / 2,
         0
     );
    }

    protected Vector3 calculateColliderSize() {
        return new Vector3(
            (tilesWidth) * CoreSystems.Constants.TILE_SIZE,
            (tilesHeight) * CoreSystems.Constants.TILE_SIZE,
            CoreSystems.Constants.TILE_SIZE
        );
    }


    public virtual void Trigger(HammerChargeLevel charge) {
    }
}
