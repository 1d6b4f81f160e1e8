/*
 * Drives the 2D map ship: FacingDirection picks one of 16 direction frames, Position sets a target
 * that Update eases toward, and Damage plays a sound with a particle burst.
 */
using UnityEngine;

public class MapShip : MonoBehaviour
{
    tk2dSpriteAnimator spAnim;

    public ParticleSystem damagedParticles;

    const int numAngleFrames = 16;
    const float angleFrameInterval = 22.5f; // 360 / numAngleFrames

    Vector3 _targetPosition;
    public Vector3 Position { set { _targetPosition = value; } }

    Vector2 _facingDirection;
    public Vector2 FacingDirection { get { return _facingDirection; } set {

            _facingDirection = value;
    
            // Angle from straight down, 0 to 180; cross z equals the x component, so rightward
            // directions become 180 to 360. Right gives 270 and frame 12, left 90 and frame 4, up
            // frame 8.
            float angle = Vector2.Angle(-Vector2.up, value);
            Vector3 cross = Vector3.Cross(-Vector2.up, value);
            if (cross.z > 0)
                angle = 360f - angle;
    
            int frameIndex = Mathf.RoundToInt(angle / angleFrameInterval);
            // Angles above 348.75 round to 16, which wraps to frame 0 with straight down.
            frameIndex = (frameIndex + numAngleFrames) % numAngleFrames;
            spAnim.SetFrame(frameIndex);
        }
    }

    public AudioClip damagedSnd;

    public void Awake()
    {
        spAnim = GetComponentInChildren<tk2dSpriteAnimator>();

        /*
         * the particle system should be in front of the ship's
         * sorting layer and order. Set that here.
         */
        damagedParticles.renderer.sortingLayerID = spAnim.renderer.sortingLayerID;
        damagedParticles.renderer.sortingOrder = spAnim.renderer.sortingOrder + 1;
    }

    public void Start()
    {
        // Snaps to the target at start so the ship does not glide in from its scene position.
        transform.position = _targetPosition;
    }

    public void Update()
    { 
        // Closes half the remaining gap each frame, e.g. 8 units away becomes 4, then 2, so speed
        // depends on frame rate.
        transform.position += (_targetPosition - transform.position) / 2f;
    }
    
    public void Damage()
    {
        GM.S.PlayEffectOnce(damagedSnd);
        damagedParticles.Play();
    }
}
