/*
 * Keeps the static instance set in Awake, stops every AudioSource listed in Music, and plays
 * SneakMusic, which StopAllMusic reaches only if it is also listed.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour
{
    public static SoundManager instance;
    public List<AudioSource> Music = new List<AudioSource>();
    public AudioSource SneakMusic;

    void Awake()
    {
        instance = this;
    }

    public void StopAllMusic()
    {
        for (int i = 0; i < Music.Count; i++)
        {
            Music[i].Stop();
        }
    }

    public void PlaySneak()
    {
        SneakMusic.Play();
    }
}
