/*
 * Plays a clip either on a given AudioSource or on a temporary child object at an emitter.
 * Playback runs in a coroutine that calls the optional callback after one clip length.
 */
using System.Collections;
using UnityEngine;


public class CustomAudioSource : MonoBehaviour
{

    public void Play(AudioSource audioSource, AudioClip clip, Transform emitter, float volume, float pitch, bool loop, AudioPlayEnd callback = null)
    {
        // A null emitter selects the supplied source, which then must be non-null; otherwise
        // audioSource is ignored.
        if (emitter == null)
		{
            StartCoroutine(PlayI(audioSource, clip,  volume, pitch, loop, callback));
		}
		else
		{
            StartCoroutine(PlayII(clip, emitter, volume, pitch, loop, callback));
		}
    }

    IEnumerator PlayI(AudioSource audioSource, AudioClip clip, float volume, float pitch, bool loop, AudioPlayEnd callback)
    {
        audioSource.clip = clip;
        audioSource.volume = volume;
        audioSource.pitch = pitch;
        audioSource.loop = loop;
        audioSource.Play();
        // The wait is one play of the clip at this pitch even when loop is true, so the callback
        // fires once while the source keeps playing.
        yield return new WaitForSeconds(clip.length / Mathf.Abs(pitch));
        if (callback != null)
        {
            callback();
        }
    }


    /// <summary>
    /// 创建一个AudioSource->AudioClip
    /// </summary>
    /// <param name="clip">Clip.</param>
    /// <param name="emitter">音频的发射源</param>
    /// <param name="volume">Volume.</param>
    /// <param name="pitch">Pitch.</param>
    IEnumerator PlayII(AudioClip clip, Transform emitter, float volume, float pitch, bool loop, AudioPlayEnd callback = null)
    {
        GameObject go = new GameObject("Audio:" + clip.name);
        go.transform.position = emitter.position;
        // Position is set before parenting, so the object starts at the emitter and then follows
        // it.
        go.transform.parent = emitter;
        AudioSource source = go.AddComponent<AudioSource>();
        source.clip = clip;
        source.volume = volume;
        source.pitch = pitch;
        source.loop = loop;
        source.Play();
        // Looping sounds are neither destroyed nor reported; the caller must remove the child
        // object to stop them.
        if (!loop)
        {
            float length = clip.length / Mathf.Abs(pitch);
            Destroy(go, length);
            yield return new WaitForSeconds(length);
            if (callback != null)
            {
                callback();
            }
        }
    }


}
