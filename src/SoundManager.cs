/*
 * Singleton audio player. Short sounds rotate over pooled sources so they can overlap, while a
 * separate source loops one background noise until it is stopped.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public static SoundManager instance;

    [SerializeField] List<AudioSource> audioSources;
    [SerializeField] AudioSource internalNoises;
    int index = 0;


    void Start(){
        // A second instance destroys its own object and keeps the first.
        if(instance == null) instance = this;
        else Destroy(gameObject);
    }

    public void PlaySound(AudioClip clip){
        if (clip == null) return;

        // The index wraps after slot 2, so only the first three sources are used and the list
        // needs at least three; for example, the fourth call resets the index to 0 and reuses
        // source 0.
        if (index > 2) index = 0;
        audioSources[index].clip = clip;
        audioSources[index].Play();
        index++;
    }

    public void PlayInternalNoises(AudioClip clip){
        internalNoises.loop = true;
        internalNoises.clip = clip;
        internalNoises.Play();
    }

    public void StopInternalNoises(){
        internalNoises.Stop();
    }

}
