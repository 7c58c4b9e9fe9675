// Stand-in for DOTween's path component (DG.Tweening.DOTweenPath): holds the waypoints and the
// path tween settings that the game reads; it starts no tween by itself.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public class DOTweenPath : MonoBehaviour
    {
        public List<Vector3> wps = new List<Vector3>();
        public float duration = 1f;
        public float delay;
        public int loops = 1;
        public LoopType loopType = LoopType.Restart;
        public Ease easeType = Ease.OutQuad;
        public AnimationCurve easeCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        public PathType pathType = PathType.Linear;
        public PathMode pathMode = PathMode.Full3D;
        public int pathResolution = 10;
    }
}
