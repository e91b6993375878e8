// Stand-in for the SpriteTrail plug-in (Unity asset, no registry serves it): holds the trail preset and on/off state, draws nothing.
using UnityEngine;

namespace SpriteTrail
{
    public class SpriteTrail : MonoBehaviour
    {
        public string CurrentPreset;
        public bool TrailEnabled;

        public void SetTrailPreset(string preset)
        {
            CurrentPreset = preset;
        }

        public void EnableTrail()
        {
            TrailEnabled = true;
        }

        public void DisableTrail()
        {
            TrailEnabled = false;
        }
    }
}
