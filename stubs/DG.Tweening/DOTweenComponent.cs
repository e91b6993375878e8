// Stand-in for DOTween's hidden "[DOTween]" object (DG.Tweening.Core.DOTweenComponent): its Update advances every live tween by Time.deltaTime.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    internal sealed class DOTweenComponent : MonoBehaviour
    {
        private static DOTweenComponent sInstance;
        private static readonly List<Tween> sTweens = new List<Tween>();

        /// <summary>Registers a new tween and makes sure the runner exists (it is made again after the stand-in resets the world).</summary>
        internal static void Add(Tween tween)
        {
            if (sInstance == null)
            {
                sTweens.Clear();
                var go = new GameObject("[DOTween]");
                DontDestroyOnLoad(go);
                sInstance = go.AddComponent<DOTweenComponent>();
            }
            sTweens.Add(tween);
        }

        internal static List<Tween> Tweens => sTweens;

        private void Update()
        {
            float dt = Time.deltaTime;
            foreach (var t in sTweens.ToArray()) t.Step(dt);
            sTweens.RemoveAll(t => !t.active);
        }

        private void OnDestroy()
        {
            if (sInstance != this) return;
            sInstance = null;
            sTweens.Clear();
        }
    }
}
