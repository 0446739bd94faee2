using UnityEngine;

/// <summary>
/// Makes the game's sound sources and plays its named clips.
/// </summary>
public class AudioPlayer : MonoBehaviour
{
    public static AudioPlayer instance;
    public AudioClip[] clips;

    private AudioSource source;

    void Awake()
    {
        instance = this;
        source = createSoundSource(transform, 500f, 1f, null, false, false, true, null);
    }

    /// <summary>
    /// A copy of the prefab's source, or a new one, under parent; the prefab keeps its clip when
    /// none is given.
    /// </summary>
    public AudioSource createSoundSource(Transform parent, float maxDistance, float volume, AudioClip clip, bool loop, bool playOnAwake, bool is2D, GameObject prefab)
    {
        GameObject go = prefab != null ? Instantiate(prefab, parent.position, parent.rotation) : new GameObject("Sound", typeof(AudioSource));
        go.transform.parent = parent;
        go.transform.position = parent.position;
        AudioSource sound = go.GetComponent<AudioSource>();
        if (clip != null)
        {
            sound.clip = clip;
        }
        sound.maxDistance = maxDistance;
        sound.volume = volume;
        sound.loop = loop;
        sound.playOnAwake = playOnAwake;
        sound.spatialBlend = is2D ? 0f : 1f;
        return sound;
    }

    /// <summary>
    /// Plays the clip of that name; none when no clip has it.
    /// </summary>
    public void playSound(string name)
    {
        foreach (AudioClip clip in clips)
        {
            if (clip.name == name)
            {
                source.clip = clip;
                source.Play();
                return;
            }
        }
    }
}
