// Stand-in for Spine's SkeletonAnimation component (Spine is not on this machine): owns a skeleton that knows the
// animation names its prefab lists, and ticks its AnimationState with game time each Update.
using System;
using Spine;
using UnityEngine;

// Spine draws through a MeshRenderer; the game sets its sortingOrder.
[RequireComponent(typeof(MeshRenderer))]
public class SkeletonAnimation : MonoBehaviour
{
    // Filled by the prefab: the animations this skeleton has; FindAnimation returns null for any other name.
    public string[] animationNames;
    // Every animation plays for this many seconds (scaled by the state's TimeScale).
    const float AnimationLength = 1f;
    // Played on track 0 when the skeleton is first built, if set.
    public string startingAnimation;
    public bool loop;

    [NonSerialized] Spine.AnimationState _state;
    [NonSerialized] Skeleton _skeleton;

    // Built on first use, so another component's Awake may read it before this one wakes.
    public Spine.AnimationState state
    {
        get { Initialize(); return _state; }
    }

    public Skeleton skeleton
    {
        get { Initialize(); return _skeleton; }
    }

    // The name on track 0 (null when nothing plays); setting it plays that animation with `loop`.
    public string AnimationName
    {
        get
        {
            TrackEntry entry = state.GetCurrent(0);
            return entry == null ? null : entry.animation.name;
        }
        set { state.SetAnimation(0, value, loop); }
    }

    void Initialize()
    {
        if (_state != null)
            return;
        var data = new SkeletonData(animationNames, AnimationLength);
        _skeleton = new Skeleton();
        _state = new Spine.AnimationState(new AnimationStateData(data));
        if (!string.IsNullOrEmpty(startingAnimation))
            _state.SetAnimation(0, startingAnimation, loop);
    }

    public void Awake()
    {
        Initialize();
    }

    public void Update()
    {
        state.Update(Time.deltaTime);
    }
}
