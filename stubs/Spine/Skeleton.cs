// Stand-in for Spine's runtime skeleton and its data (Spine is not on this machine): a skeleton knows only its animations' names and lengths.
using System.Collections.Generic;

namespace Spine
{
    public class Animation
    {
        public string name;

        public Animation(string name, float duration)
        {
            this.name = name;
            Duration = duration;
        }

        public float Duration { get; private set; }
    }

    public class SkeletonData
    {
        readonly List<Animation> _animations = new List<Animation>();

        public SkeletonData(IEnumerable<string> animationNames, float animationLength)
        {
            if (animationNames == null)
                return;
            foreach (string n in animationNames)
            {
                if (!string.IsNullOrEmpty(n) && FindAnimation(n) == null)
                    _animations.Add(new Animation(n, animationLength));
            }
        }

        // Null for a name the skeleton does not list.
        public Animation FindAnimation(string animationName)
        {
            foreach (Animation a in _animations)
            {
                if (a.name == animationName)
                    return a;
            }
            return null;
        }
    }

    public class Skeleton
    {
        // There are no bones to pose, so there is nothing to reset.
        public void SetToSetupPose()
        {
        }
    }
}
