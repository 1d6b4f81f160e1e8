// Stand-in for DOTween's path core (DOTween is not on this machine): the Catmull-Rom curve a DOPath tween
// follows through its points, measured by length so the tween moves at an even speed along it.
using System;
using UnityEngine;

namespace DG.Tweening.Plugins.Core.PathCore
{
    public class Path
    {
        const int SamplesPerSegment = 20;

        readonly Vector3[] _points;
        readonly float[] _lengths;      // path length at each sample

        public Path(Vector3[] points)
        {
            _points = points;
            int segments = Math.Max(0, points.Length - 1);
            _lengths = new float[segments * SamplesPerSegment + 1];
            Vector3 prev = PointAt(0f);
            for (int i = 1; i < _lengths.Length; i++)
            {
                Vector3 p = PointAt((float)i / SamplesPerSegment);
                _lengths[i] = _lengths[i - 1] + Vector3.Distance(prev, p);
                prev = p;
            }
        }

        public float length
        {
            get { return _lengths[_lengths.Length - 1]; }
        }

        // The point a fraction 'perc' (0..1) of the way along the path by length.
        public Vector3 GetPoint(float perc)
        {
            if (_points.Length == 0)
                return Vector3.zero;
            if (perc <= 0f)
                return _points[0];
            if (perc >= 1f || length <= 0f)
                return _points[_points.Length - 1];
            float want = perc * length;
            int lo = 0, hi = _lengths.Length - 1;
            while (hi - lo > 1)
            {
                int mid = (lo + hi) / 2;
                if (_lengths[mid] <= want)
                    lo = mid;
                else
                    hi = mid;
            }
            float span = _lengths[hi] - _lengths[lo];
            float frac = span > 0f ? (want - _lengths[lo]) / span : 0f;
            return PointAt((lo + frac) / SamplesPerSegment);
        }

        // Point at curve parameter u: segment floor(u), fraction u - floor(u).
        Vector3 PointAt(float u)
        {
            int last = _points.Length - 1;
            if (last <= 0)
                return _points.Length == 0 ? Vector3.zero : _points[0];
            int seg = Math.Min((int)Math.Floor(u), last - 1);
            float t = u - seg;
            Vector3 p1 = _points[seg];
            Vector3 p2 = _points[seg + 1];
            // Uniform Catmull-Rom; the end points stand in for the missing neighbours.
            Vector3 p0 = _points[Math.Max(seg - 1, 0)];
            Vector3 p3 = _points[Math.Min(seg + 2, last)];
            float t2 = t * t, t3 = t2 * t;
            return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2
                + (3f * p1 - p0 - 3f * p2 + p3) * t3);
        }
    }
}
