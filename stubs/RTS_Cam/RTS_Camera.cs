// Stand-in for the RTS camera plug-in (RTS_Cam.RTS_Camera): holds the target it follows, moves no camera.
using UnityEngine;

namespace RTS_Cam
{
    public class RTS_Camera : MonoBehaviour
    {
        public Transform targetFollow;

        public void SetTarget(Transform target)
        {
            targetFollow = target;
        }

        public void ResetTarget()
        {
            targetFollow = null;
        }
    }
}
