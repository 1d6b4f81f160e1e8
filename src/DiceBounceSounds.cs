/*
 * Plays the die's bounce clips through the shared sound manager on each collision, or when called
 * directly.
 */
using UnityEngine;

public class DiceBounceSounds : MonoBehaviour
{
    public AudioClip[] bounceSounds;

    public void OnCollisionEnter(Collision collision)
    {
        BounceSound();
    }

    public void BounceSound()
    {
        GM.S.PlayEffectOnce(bounceSounds, 0.6f);
    }
}
