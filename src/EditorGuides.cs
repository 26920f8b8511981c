/*
 * Draws editor gizmo guide lines over the sibling tk2dTileMap, with brighter lines every 384 units
 * and fainter lines midway between them, sizing the map at 16 units per tile.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("SimpleExamples/EditorGuides")]
public class EditorGuides : MonoBehaviour {
	
	public bool enable = true;
	
	public Color color16 = new Color(0f, 1f, 1f, 0.25f);
	public Color color8  = new Color(0f, 1f, 1f, 0.15f);
	
	void OnDrawGizmos() {		
		tk2dTileMap tileMap = gameObject.GetComponent<tk2dTileMap>();
		// Every line is shifted by -8, half of 16. The loops stop before width-1, so no guide is
		// drawn at the far edge itself.
		int width  = 16 * tileMap.width;
		int height = 16 * tileMap.height;
		
		Gizmos.color = color16;
		if (enable) {
			for (int i = 384; i < width-1; i += 384) {		
				Gizmos.DrawLine(transform.position + new Vector3(i-8, -8, 0), transform.position + new Vector3(i-8, height-8, 0));
			}
			
			for (int i = 384; i < height-1; i += 384) {		
				Gizmos.DrawLine(transform.position + new Vector3(-8, i-8, 0), transform.position + new Vector3(width-8, i-8, 0));
			}
			
			Gizmos.color = color8;
			// Starting at 192 with step 384 puts the faint lines between the bright ones, for
			// example at 192, 576 and 960.
			for (int i = 192; i < width-1; i += 384) {		
				Gizmos.DrawLine(transform.position + new Vector3(i-8, -8, 0), transform.position + new Vector3(i-8, height-8, 0));
			}
			
			for (int i = 192; i < height-1; i += 384) {		
				Gizmos.DrawLine(transform.position + new Vector3(-8, i-8, 0), transform.position + new Vector3(width-8, i-8, 0));
			}
		}
	}
}
