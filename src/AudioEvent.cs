/*
 * Sound asset contract: play through a given source, as a one-shot, or at a world point.
 */
using UnityEngine;

public abstract class AudioEvent : ScriptableObject
{
    public abstract void Play(AudioSource _source);
    public abstract void PlayOneShot(AudioSource _source);
    public abstract void PlayAtLocation(Vector3 _position);
}
