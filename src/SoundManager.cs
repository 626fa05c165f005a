/*
 * Plays audio clips through one child AudioSource that this manager creates, and caches clips by
 * name. Awake creates the child and adds both an AudioSource and a CustomAudioSource to it. Each
 * play overload passes that source with the clip, emitter, volume, pitch, loop flag and end
 * callback to CustomAudioSource.Play. Clips come from Resources under Audio/ through
 * FindClipByName, and PlayByClip adds clips to the same cache. ThreadEvent is a separate holder
 * for a key and a parameter list.
 */
using UnityEngine;
using System.Collections.Generic;


//声音管理
public class SoundManager : Manager
{
    private const int MaxAudioCount = 10;
    private const string ResourcePath = "Audio/";
    private const string StreamingAssetsPath = "";
    private Dictionary<string, AudioClip> m_AudioDictionary = new Dictionary<string, AudioClip>();

    private AudioSource m_AudioSource;
    private GameObject obj_audioSource;
    private CustomAudioSource m_customAudioSource;

    #region 音效

    public SoundManager()
    {

    }

    void Awake()
    {
        // The child object is created only when none is stored, but both components are added on
        // every Awake call.
        if (obj_audioSource == null)
        {
            obj_audioSource = new GameObject("AudioSource");
            obj_audioSource.transform.SetParent(this.transform);
        }
        m_AudioSource = obj_audioSource.AddComponent<AudioSource>();
        m_customAudioSource = obj_audioSource.AddComponent<CustomAudioSource>();
    }

    /// <summary>
    /// The overloads differ only in which arguments they pass; omitted ones default to no emitter,
    /// volume and pitch 1, no looping and no callback.
    /// </summary>
    public void PlayByName(string fileName)
    {
        AudioClip clip = FindClipByName(fileName);
        m_customAudioSource.Play(m_AudioSource, clip, null, 1f, 1f, false, null);
        Debug.Log("AudioManager::Play().PlayByName");
    }
    public void PlayByName(string fileName, bool isloop)
    {
        AudioClip clip = FindClipByName(fileName);
        m_customAudioSource.Play(m_AudioSource, clip, null, 1f, 1f, isloop, null);
        Debug.Log("AudioManager::Play().PlayByName。loop:" + isloop);
    }
    public void PlayByName(string fileName, AudioPlayEnd callback)
    {
        AudioClip clip = FindClipByName(fileName);
        m_customAudioSource.Play(m_AudioSource, clip, null, 1f, 1f, false, callback);
        Debug.Log("AudioManager::Play().PlayByName.callback");
    }

    public void PlayByName(string fileName, Transform emitter)
    {
        AudioClip clip = FindClipByName(fileName);
        m_customAudioSource.Play(m_AudioSource, clip, emitter, 1f, 1f, false, null);
        Debug.Log("AudioManager::Play().PlayByName.emitter");
    }
    public void PlayByName(string fileName, Transform emitter, bool isloop)
    {
        AudioClip clip = FindClipByName(fileName);
        m_customAudioSource.Play(m_AudioSource, clip, emitter, 1f, 1f, isloop, null);
        Debug.Log("AudioManager::Play().PlayByName.emitter.isloop" + isloop);
    }
    public void PlayByName(string fileName, Transform emitter, float volume, bool isloop)
    {
        AudioClip clip = FindClipByName(fileName);
        m_customAudioSource.Play(m_AudioSource, clip, emitter, volume, 1f, isloop, null);
        Debug.Log("AudioManager::Play().PlayByName.emitter.volume.isloop" + isloop);
    }
    public void PlayByName(string fileName, Transform emitter, bool isloop, AudioPlayEnd callback)
    {
        AudioClip clip = FindClipByName(fileName);
        m_customAudioSource.Play(m_AudioSource, clip, emitter, 1f, 1f, isloop, callback);
        Debug.Log("AudioManager::Play().PlayByName.emitter.isloop" + isloop + ". callback");
    }
    public void PlayByName(string fileName, Transform emitter, float volume, float pitch, bool isloop)
    {
        AudioClip clip = FindClipByName(fileName);
        m_customAudioSource.Play(m_AudioSource, clip, emitter, volume, pitch, isloop, null);
        Debug.Log("AudioManager::Play().PlayByName.emitter.volume.pitch.isloop" + isloop);
    }
    public void PlayByName(string fileName, Transform emitter, float volume, float pitch, bool isloop, AudioPlayEnd callback)
    {
        AudioClip clip = FindClipByName(fileName);
        m_customAudioSource.Play(m_AudioSource, clip, emitter, volume, pitch, isloop, callback);
        Debug.Log("AudioManager::Play().PlayByName");
    }
    public void PlayByClip(AudioClip clip)
    {
        // Caching under clip.name lets a later PlayByName with that name reuse this clip without a
        // Resources load; an existing entry with the same name is kept.
        if (!m_AudioDictionary.ContainsKey(clip.name))
        {
            m_AudioDictionary.Add(clip.name, clip);
        }
        m_customAudioSource.Play(m_AudioSource, clip, null, 1f, 1f, false, null);
        Debug.Log("AudioManager::Play().PlayByClip");
    }
    public void PlayByClip(AudioClip clip, AudioPlayEnd callback)
    {
        if (!m_AudioDictionary.ContainsKey(clip.name))
        {
            m_AudioDictionary.Add(clip.name, clip);
        }
        m_customAudioSource.Play(m_AudioSource, clip, null, 1f, 1f, false, callback);
        Debug.Log("AudioManager::Play().PlayByClip.callback");
    }
    public AudioClip FindClipByName(string fileName)
    {
        // The first lookup of a name loads Audio/<name> from Resources and caches the result even
        // when the load gives null, so later calls return the cached value without loading again.
        if (!m_AudioDictionary.ContainsKey(fileName))
        {
            AudioClip clip = Resources.Load(ResourcePath + fileName) as AudioClip;
            m_AudioDictionary.Add(fileName, clip);
            return clip;
        }
        else
        {
            return m_AudioDictionary[fileName];
        }
    }


    public float SoundLength(string fileName)
    {
        AudioClip clip = FindClipByName(fileName);
        return clip.length;
    }

    /// <summary>
    /// Destroys the child object along with both components and clears m_customAudioSource, so the
    /// play methods cannot be used afterwards.
    /// </summary>
    public void ForceKill()
    {
        Destroy(obj_audioSource.gameObject);
        m_customAudioSource = null;
    }

    public void SoundPause()
    {
        if (m_AudioSource != null)
        {
            m_AudioSource.Pause();
        }
    }
    public void SoundAllPause()
    {
        // FindObjectsOfType returns the active AudioSources in loaded scenes, so unlike SoundPause
        // this also pauses sources outside this manager.
        var audios = FindObjectsOfType<AudioSource>();
        if (audios != null && audios.Length > 0)
        {
            for (int i = 0; i < audios.Length; i++)
            {
                audios[i].Pause();
            }
        }
    }


    #endregion
}
public class ThreadEvent
{
    public string Key;
    public List<object> evParams = new List<object>();
}
