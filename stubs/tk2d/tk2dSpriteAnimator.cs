// Stand-in for 2D Toolkit's sprite animator (2D Toolkit is not on this machine): plays the clips its prefab lists at
// their fps on game time, sets the sprite's name frame by frame and calls AnimationCompleted when a clip ends.
using System;
using UnityEngine;

[Serializable]
public class tk2dSpriteAnimationClip
{
    public enum WrapMode
    {
        Loop,
        Once,
        Single
    }

    public string name;
    // One sprite name per frame.
    public string[] frames = new string[0];
    public float fps = 30f;
    public WrapMode wrapMode = WrapMode.Loop;
}

public class tk2dSpriteAnimator : MonoBehaviour
{
    // Filled by the prefab: the clips this animator knows, and the one it starts with.
    public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];
    public string defaultClip;

    public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;

    [NonSerialized] tk2dSpriteAnimationClip _clip;
    [NonSerialized] float _time;     // in frames
    [NonSerialized] bool _playing;

    public float ClipFps { get; set; }

    public void Start()
    {
        if (_clip == null && GetClipByName(defaultClip) != null)
            Play(defaultClip);
    }

    public tk2dSpriteAnimationClip GetClipByName(string clipName)
    {
        foreach (tk2dSpriteAnimationClip c in clips)
        {
            if (c != null && c.name == clipName)
                return c;
        }
        return null;
    }

    public void Play(string clipName)
    {
        tk2dSpriteAnimationClip c = GetClipByName(clipName);
        if (c == null)
        {
            Debug.LogError("tk2dSpriteAnimator " + name + ": no clip named " + clipName);
            return;
        }
        Play(c);
    }

    public void Play(tk2dSpriteAnimationClip clip)
    {
        if (clip == null)
            return;
        _clip = clip;
        ClipFps = clip.fps;
        _time = 0f;
        _playing = clip.wrapMode != tk2dSpriteAnimationClip.WrapMode.Single;
        ShowFrame(0);
    }

    // Shows one frame of the current clip (the default clip if none was played yet).
    public void SetFrame(int frame)
    {
        if (_clip == null)
        {
            _clip = GetClipByName(defaultClip);
            if (_clip != null)
                ClipFps = _clip.fps;
        }
        if (_clip == null || _clip.frames.Length == 0)
            return;
        frame = Mathf.Clamp(frame, 0, _clip.frames.Length - 1);
        _time = frame;
        ShowFrame(frame);
    }

    public void Update()
    {
        if (!_playing || _clip == null)
            return;
        int count = _clip.frames.Length;
        _time += Time.deltaTime * ClipFps;
        int step = (int)_time;
        switch (_clip.wrapMode)
        {
            case tk2dSpriteAnimationClip.WrapMode.Loop:
                ShowFrame(count == 0 ? 0 : step % count);
                break;
            default:
                if (step < count)
                {
                    ShowFrame(step);
                    break;
                }
                // Past the last frame: hold it, stop and report.
                ShowFrame(Mathf.Max(count - 1, 0));
                _playing = false;
                if (AnimationCompleted != null)
                    AnimationCompleted(this, _clip);
                break;
        }
    }

    void ShowFrame(int frame)
    {
        if (frame >= _clip.frames.Length)
            return;
        tk2dBaseSprite sprite = GetComponent<tk2dBaseSprite>();
        if (sprite != null && !string.IsNullOrEmpty(_clip.frames[frame]))
            sprite.SetSprite(_clip.frames[frame]);
    }
}
