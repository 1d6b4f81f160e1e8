// Stand-in for UnityEngine's Rigidbody (Unity's physics engine is not on this machine): a thrown or bumped body
// tumbles by its velocities for a short while, then settles lying on the face its rotation brings nearest to down
// (its rotation snapped to the nearest axis-aligned one) and sleeps; each throw or bump is one collision
// (OnCollisionEnter to the scripts on its GameObject). Stepped once per frame from PlayerLoop.FixedUpdateHooks.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        const float SETTLE_TIME = 0.5f;     // seconds of game time a woken body moves before it rests
        const int MIN_STEPS = 3;
        const float DAMPING = 8f;           // per second, for both velocities
        const float TUMBLE_PER_SPEED = 2f;  // radians per second of random spin per unit of speed a bump adds

        static readonly List<Rigidbody> _awake = new List<Rigidbody>();
        static bool _hooked;

        Vector3 _velocity;
        Vector3 _angularVelocity;
        bool _isKinematic;
        bool _sleeping = true;
        bool _collisionPending;
        float _movingTime;
        int _steps;

        public float mass = 1f;
        public float maxAngularVelocity = 7f;

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public Vector3 velocity
        {
            get { return _velocity; }
            set { _velocity = value; Wake(); }
        }

        public Vector3 angularVelocity
        {
            get { return _angularVelocity; }
            set { _angularVelocity = value; Wake(); }
        }

        // A kinematic body is not simulated and stays as it is (asleep if it was).
        public bool isKinematic
        {
            get { return _isKinematic; }
            set { _isKinematic = value; }
        }

        public bool IsSleeping()
        {
            return _sleeping;
        }

        // A force over one physics step (ForceMode.Force); it also sets the body spinning in a random direction.
        public void AddForce(Vector3 force)
        {
            if (_isKinematic)
                return;
            Vector3 dv = force / mass * Time.fixedDeltaTime;
            _velocity += dv;
            _angularVelocity += Random.onUnitSphere * (dv.magnitude * TUMBLE_PER_SPEED);
            Wake();
        }

        void Wake()
        {
            if (_isKinematic)
                return;
            _sleeping = false;
            _collisionPending = true;
            _movingTime = 0f;
            _steps = 0;
            if (!_awake.Contains(this))
                _awake.Add(this);
            if (!_hooked)
            {
                _hooked = true;
                PlayerLoop.FixedUpdateHooks += StepAll;
            }
        }

        static void StepAll()
        {
            foreach (Rigidbody body in _awake.ToArray())
            {
                if (body == null || body._sleeping || body._isKinematic)
                {
                    _awake.Remove(body);
                    continue;
                }
                if (body.gameObject.activeInHierarchy)
                    body.Step(Time.fixedDeltaTime);
            }
        }

        void Step(float dt)
        {
            if (dt <= 0f)
                return;
            if (_collisionPending)
            {
                // The throw or bump lands on something: one collision per wake.
                _collisionPending = false;
                gameObject.SendMessage("OnCollisionEnter", new Collision(), SendMessageOptions.DontRequireReceiver);
                if (this == null || _sleeping || _isKinematic)
                    return;
            }

            if (_angularVelocity.magnitude > maxAngularVelocity)
                _angularVelocity = _angularVelocity.normalized * maxAngularVelocity;
            transform.position += _velocity * dt;
            float spin = _angularVelocity.magnitude * dt * Mathf.Rad2Deg;
            if (spin > 0f)
                transform.rotation = Quaternion.AngleAxis(spin, _angularVelocity.normalized) * transform.rotation;
            float keep = Mathf.Exp(-DAMPING * dt);
            _velocity *= keep;
            _angularVelocity *= keep;

            _movingTime += dt;
            _steps++;
            if (_movingTime >= SETTLE_TIME && _steps >= MIN_STEPS)
                Settle();
        }

        void Settle()
        {
            transform.rotation = NearestAxisAligned(transform.rotation);
            _velocity = Vector3.zero;
            _angularVelocity = Vector3.zero;
            _sleeping = true;
        }

        // The body's axis nearest to vertical becomes exactly vertical (so it lies on that face), the axis nearest to
        // a horizontal world axis becomes that axis, and the third follows.
        static Quaternion NearestAxisAligned(Quaternion q)
        {
            Vector3[] local = { q * Vector3.right, q * Vector3.up, q * Vector3.forward };
            Vector3[] snapped = new Vector3[3];

            int vertical = 0;
            for (int i = 1; i < 3; i++)
            {
                if (Mathf.Abs(local[i].y) > Mathf.Abs(local[vertical].y))
                    vertical = i;
            }
            snapped[vertical] = local[vertical].y >= 0f ? Vector3.up : Vector3.down;

            int horizontal = -1;
            float best = -1f;
            bool alongX = false;
            for (int i = 0; i < 3; i++)
            {
                if (i == vertical)
                    continue;
                if (Mathf.Abs(local[i].x) > best)
                {
                    best = Mathf.Abs(local[i].x);
                    horizontal = i;
                    alongX = true;
                }
                if (Mathf.Abs(local[i].z) > best)
                {
                    best = Mathf.Abs(local[i].z);
                    horizontal = i;
                    alongX = false;
                }
            }
            float sign = (alongX ? local[horizontal].x : local[horizontal].z) >= 0f ? 1f : -1f;
            snapped[horizontal] = (alongX ? Vector3.right : Vector3.forward) * sign;

            // The columns of a rotation satisfy right x up = forward, up x forward = right, forward x right = up.
            int third = 3 - vertical - horizontal;
            snapped[third] = Vector3.Cross(snapped[(third + 1) % 3], snapped[(third + 2) % 3]);
            return Quaternion.LookRotation(snapped[2], snapped[1]);
        }
    }
}
