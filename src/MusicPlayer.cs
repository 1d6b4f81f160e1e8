/*
 * Starts its music and ambience looping through GM.S at scene start and stops them when destroyed.
 */
using UnityEngine;

public class MusicPlayer : MonoBehaviour
{
    public AudioClip music;
    public AudioClip ambient;

    public void Start()
    {
        GM.S.PlayMusicLoop(music, ambient);
    }

    public void OnDestroy()
    {
        GM.S.StopMusic();
    }
}
