// Add this class to the camera you want to use RTS Camera with
using RTS_Cam;
using UnityEngine;

[RequireComponent(typeof(RTS_Camera))]
public class TargetSelector : MonoBehaviour {

    private RTS_Camera cam;
    private Camera camera;
    public string targetsTag;

    void Start()
    {
        // Both components are looked up on this object, but RequireComponent guarantees only the
        // RTS_Camera.
        cam = this.gameObject.GetComponent<RTS_Camera>();
        camera = this.gameObject.GetComponent<Camera>();
    }

    void Update ()
    {
        // On a left click, a ray from the cursor that hits a tagged object makes the camera follow
        // it. A hit on anything else clears the target, and a miss leaves the target unchanged.
        if (Input.GetMouseButtonDown(0))
        {
            var ray = camera.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                if (hit.transform.CompareTag(targetsTag))
                {
                    cam.SetTarget(hit.transform);
                }
                else
                {
                    cam.ResetTarget();
                }
            }
        }
    }
}
