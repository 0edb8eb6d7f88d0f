// Stand-in for the tween library's editor path component (own code written from the game's calls).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    // Moves its transform through the waypoints, at even speed, over duration seconds.
    public class DOTweenPath : MonoBehaviour
    {
        public float duration = 1f;
        public float delay;
        public Ease easeType = Ease.OutQuad;
        public int loops = 1;
        public LoopType loopType = LoopType.Restart;
        public bool isLocal;                    // waypoints in local space (localPosition) or world space
        public List<Vector3> wps = new List<Vector3>();

        private bool hasOrigin;
        private Vector3 origin;
        private Tweener tween;

        private Vector3 Position
        {
            get { return isLocal ? transform.localPosition : transform.position; }
            set { if (isLocal) transform.localPosition = value; else transform.position = value; }
        }

        // Starts the path again from its first point (or, with fromHere, from where the transform is).
        public void DORestart(bool fromHere = false)
        {
            if (tween != null) tween.DoKill(false);
            if (!hasOrigin || fromHere) { origin = Position; hasOrigin = true; }
            if (!fromHere) Position = origin;
            var points = new List<Vector3> { origin };
            points.AddRange(wps);
            var lengths = new float[points.Count];
            for (int i = 1; i < points.Count; i++) lengths[i] = lengths[i - 1] + (points[i] - points[i - 1]).magnitude;
            float total = lengths[points.Count - 1];

            tween = new Tweener { target = transform, id = this, duration = duration, delay = delay, ease = easeType, loops = loops < 0 ? -1 : Math.Max(1, loops), loopType = loopType };
            tween.setter = x =>
            {
                x = Math.Clamp(x, 0f, 1f);
                if (points.Count == 1 || total <= 0f) { Position = points[points.Count - 1]; return; }
                float d = x * total;
                int i = 1;
                while (i < points.Count - 1 && lengths[i] < d) i++;
                float seg = lengths[i] - lengths[i - 1];
                Position = seg <= 0f ? points[i] : DOTween.LerpV3(points[i - 1], points[i], (d - lengths[i - 1]) / seg);
            };
            DOTween.Add(tween);
        }
    }
}
