// Stand-in for UnityEngine.Camera (Unity engine): holds its settings, renders nothing; screen and world points are the same.
namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public sealed class Camera : Behaviour
    {
        /// <summary>The first enabled live camera tagged "MainCamera", as in Unity.</summary>
        public static Camera main
        {
            get
            {
                foreach (Object o in StandIn.FindObjects(typeof(Camera), false, false))
                    if (((Camera)o).enabled && ((Camera)o).CompareTag("MainCamera")) return (Camera)o;
                return null;
            }
        }

        public float depth { get; set; }
        public bool orthographic { get; set; }
        public float fieldOfView { get; set; } = 60f;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;

        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
        public Vector3 WorldToScreenPoint(Vector3 position) => position;
        public Ray ScreenPointToRay(Vector3 position) => new Ray(new Vector3(position.x, position.y, transform.position.z), Vector3.forward);
    }
}
