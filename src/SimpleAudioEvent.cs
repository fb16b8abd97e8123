/*
 * Picks one clip at random on each call and draws volume and pitch from the two slider ranges.
 * Play replaces the source's clip, PlayOneShot layers a shot over it, and PlayAtLocation needs no
 * source.
 */
using Sirenix.OdinInspector;
using UnityEngine;

/// <summary>
/// One of its clips at random, with a volume and pitch from their ranges; with no clip it plays nothing.
/// </summary>
[CreateAssetMenu(fileName = "New Simple Audio Event", menuName = "Audio Events/Simple")]
public class SimpleAudioEvent : AudioEvent
{
    public AudioClip[] clips;

    [MinMaxSlider(0, 1, true)]
    public Vector2 volume = new Vector2(1f, 1f);
    [MinMaxSlider(0, 2, true)]
    public Vector2 pitch = new Vector2(1f, 1f);

    public override void Play(AudioSource _source)
    {
        if (clips.Length == 0)
            return;

        // The int overload of Random.Range excludes its maximum, so any index from 0 to Length - 1
        // can be picked.
        _source.clip = clips[Random.Range(0, clips.Length)];
        _source.volume = Random.Range(volume.x, volume.y);
        _source.pitch = Random.Range(pitch.x, pitch.y);
        _source.Play();
    }

    public override void PlayOneShot(AudioSource _source)
    {
        if (clips.Length == 0)
            return;

        // Pitch is set on the shared source itself, so it stays there after the shot and also
        // affects whatever that source plays next.
        _source.pitch = Random.Range(pitch.x, pitch.y);
        _source.PlayOneShot(clips[Random.Range(0, clips.Length)], Random.Range(volume.x, volume.y));
    }

    public override void PlayAtLocation(Vector3 _position)
    {
        if (clips.Length == 0)
            return;

        AudioSource.PlayClipAtPoint(clips[Random.Range(0, clips.Length)], _position, Random.Range(volume.x, volume.y));
    }
}
