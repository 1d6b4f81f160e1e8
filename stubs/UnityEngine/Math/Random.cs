// Stand-in for UnityEngine's Random (Unity is not on this machine): one seedable generator shared by the game.
namespace UnityEngine
{
    public static class Random
    {
        static int _seed = System.Environment.TickCount;
        static System.Random _rng = new System.Random(_seed);

        // Setting the seed restarts the sequence, so the same seed gives the same numbers.
        public static int seed
        {
            get { return _seed; }
            set { InitState(value); }
        }

        public static void InitState(int newSeed)
        {
            _seed = newSeed;
            _rng = new System.Random(newSeed);
        }

        // In [0, 1], both ends included.
        public static float value { get { return (float)(_rng.Next() / (double)(int.MaxValue - 1)); } }

        // max excluded; when max <= min, min is returned.
        public static int Range(int min, int max)
        {
            return max <= min ? min : _rng.Next(min, max);
        }

        // max included.
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = _rng.NextDouble() * 2.0 * System.Math.PI;
                double r = System.Math.Sqrt(_rng.NextDouble());
                return new Vector2((float)(r * System.Math.Cos(angle)), (float)(r * System.Math.Sin(angle)));
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                double z = _rng.NextDouble() * 2.0 - 1.0;
                double angle = _rng.NextDouble() * 2.0 * System.Math.PI;
                double r = System.Math.Sqrt(1.0 - z * z);
                return new Vector3((float)(r * System.Math.Cos(angle)), (float)(r * System.Math.Sin(angle)), (float)z);
            }
        }

        // A rotation drawn evenly over all rotations (Shoemake's method).
        public static Quaternion rotationUniform
        {
            get
            {
                double u1 = _rng.NextDouble(), u2 = _rng.NextDouble() * 2.0 * System.Math.PI, u3 = _rng.NextDouble() * 2.0 * System.Math.PI;
                double a = System.Math.Sqrt(1.0 - u1), b = System.Math.Sqrt(u1);
                return new Quaternion((float)(a * System.Math.Sin(u2)), (float)(a * System.Math.Cos(u2)),
                    (float)(b * System.Math.Sin(u3)), (float)(b * System.Math.Cos(u3)));
            }
        }
    }
}
