/*
 * Sets up parallax backgrounds. On Start it creates one camera per configured layer, each drawing
 * only that layer's objects, then registers itself as the current background. Every physics step
 * it moves each layer camera after the main camera, scaled by that layer's speed factors.
 */
using UnityEngine;

public class Background : MonoBehaviour {

    public GameObject cameraPrefabOptional = null;

    public ParallaxLayer[] ParallaxLayers;   
    
	// Use this for initialization
	void Start () {
        Vector3 mainCameraPos = Vector3.zero;
        
        // Without CoreSystems or a main camera, the layer cameras start at the origin.
        if (CoreSystems.isNull() == false && CoreSystems.MainCamera != null) {
            mainCameraPos = CoreSystems.MainCamera.transform.position;   
        }
        foreach (ParallaxLayer layer in ParallaxLayers) {
            Camera camera;
            if (cameraPrefabOptional == null) {
                camera = Instantiate(CoreSystems.MainCameraPrefab) as Camera;
            } else {
                camera = (Instantiate(cameraPrefabOptional) as GameObject).GetComponent<Camera>();
            }
            camera.gameObject.name = "BackgroundCamera Layer:" + layer.Layer;
            // Layer cameras draw over what earlier cameras rendered instead of clearing it.
            camera.clearFlags = CameraClearFlags.Nothing;
            camera.cullingMask = layer.LayerMask;
            camera.transform.position = mainCameraPos; 
            // Depth is 32 minus the layer index. A lower index therefore gets a higher depth, is
            // drawn later, and appears on top.
            camera.depth = 32 - layer.Layer;

            // Puts every object under LayerRoot on this layer index, so the camera's culling mask
            // can select them.
            SetLayerRecursively(layer.LayerRoot, layer.Layer);
            
            layer.camera = camera;
        }
        
        CoreSystems.GameMaster.CurrentBackground = this;

    }

    /// <summary>
    /// Destroys the layer root objects; the cameras created in Start are not touched here.
    /// </summary>
    public void Destroy() {
        foreach (ParallaxLayer layer in ParallaxLayers) {
            Destroy(layer.LayerRoot);   
        }
    }

    
    /// <summary>
    /// The main camera's bottom-left corner in world space is scaled by the layer speed, then the
    /// corner-to-centre offset is added back. With speedX 0.5, the corner at x 100 and the centre
    /// 160 to its right, the layer camera sits at 50 + 160 = 210. A speed of 1 keeps it with the
    /// main camera.
    /// </summary>
    void FixedUpdate () {
        Vector3 origo = Vector3.zero;
        
        if (CoreSystems.isNull() == false && CoreSystems.MainCamera != null) {
            origo = CoreSystems.MainCamera.ScreenToWorldPoint(new Vector3(0.0f,0.0f,0.0f));
        }

        foreach (ParallaxLayer layer in ParallaxLayers) {
            if (layer.camera != null) {
                
                Vector3 wspoint = CoreSystems.MainCamera.ScreenToWorldPoint(new Vector3(0,0,0));
                Vector3 cornerToCamera = CoreSystems.MainCamera.transform.position - wspoint;
                
                layer.camera.transform.position = new Vector3(origo.x * layer.speedX + cornerToCamera.x, 
                                                                origo.y * layer.speedY + cornerToCamera.y, 
                                                                origo.z);                                                                    
           }
        }	    
    }

    /// <summary>
    /// Depth-first walk that sets the layer on obj and all of its descendants. A null object ends
    /// that branch.
    /// </summary>
    void SetLayerRecursively (GameObject obj, int newLayer){
        if (null == obj){
            return;
        }
        obj.layer = newLayer;
     
        foreach (Transform child in obj.transform){
            if (null == child){
                continue;
            }
            SetLayerRecursively (child.gameObject, newLayer);
        }
    }

}
