using CoreSystems;
using UnityEngine;

public class Mechanic : MonoBehaviour {
    protected int tilesWidth;
    protected int tilesHeight;

    /// <summary>
    /// Tile coordinates as "x,y", used in save keys; the int cast truncates toward zero, so
    /// negative positions round up.
    /// </summary>
    public string Position2d() {
        return ("" + (int)(this.gameObject.transform.position.x / Constants.TILE_SIZE) +
            "," + (int)(this.gameObject.transform.position.y / Constants.TILE_SIZE));
    }

    public Tile2 Position2dTile() {
        return new Tile2((int)(this.gameObject.transform.position.x / Constants.TILE_SIZE),
            (int)(this.gameObject.transform.position.y / Constants.TILE_SIZE));

    }

    /// <summary>
    /// Counts tiles inclusively between the corner tiles; y runs downward from top to bottom.
    /// </summary>
    protected void calculateSize(Vector3 topLeft, Vector3 topRight, Vector3 bottomRight) {
        int xStart = (int)(topLeft.x / Constants.TILE_SIZE);
        int xEnd = (int)(topRight.x / Constants.TILE_SIZE);
        int yStart = (int)(topLeft.y / Constants.TILE_SIZE);
        int yEnd = (int)(bottomRight.y / Constants.TILE_SIZE);
        tilesWidth = ((xEnd - xStart) + 1);
        tilesHeight = ((yStart - yEnd) + 1);
    }

    /// <summary>
    /// Offsets the center from the top-left tile's center toward the middle of the block.
    /// </summary>
    protected Vector3 calculateColliderCenter() {
        return new Vector3(
         -1 * Constants.TILE_SIZE / 2 + this.tilesWidth * Constants.TILE_SIZE / 2,
         ( Constants.TILE_SIZE / 2) + -1 * (this.tilesHeight * Constants.TILE_SIZE) / 2,
         0
     );
    }

    protected Vector3 calculateColliderSize() {
        return new Vector3(
            (tilesWidth) * Constants.TILE_SIZE,
            (tilesHeight) * Constants.TILE_SIZE,
            Constants.TILE_SIZE
        );
    }


    public virtual void Trigger(HammerChargeLevel charge) {
    }
}
