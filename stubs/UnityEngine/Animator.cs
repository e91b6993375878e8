// Stand-in for UnityEngine.Animator and its controllers (Unity engine): parameters and clips are held, nothing animates.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Parameters are only stored. StringToHash uses string.GetHashCode, which on .NET varies
    /// between processes, unlike Unity's hash, which stays the same across runs.
    /// </summary>
    public class RuntimeAnimatorController : Object { }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        readonly Dictionary<string, AnimationClip> m_Clips = new Dictionary<string, AnimationClip>();

        public AnimatorOverrideController() { }
        public AnimatorOverrideController(RuntimeAnimatorController controller) { runtimeAnimatorController = controller; }

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public AnimationClip this[string name]
        {
            get => m_Clips.TryGetValue(name, out AnimationClip c) ? c : null;
            set => m_Clips[name] = value;
        }
    }

    public sealed class Animator : Behaviour
    {
        readonly Dictionary<int, object> m_Params = new Dictionary<int, object>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public static int StringToHash(string name) => name.GetHashCode();

        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id) => m_Params[id] = true;
        public void SetInteger(string name, int value) => SetInteger(StringToHash(name), value);
        public void SetInteger(int id, int value) => m_Params[id] = value;
    }
}
