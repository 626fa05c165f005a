// Stand-in for the Unity engine: animator state, audio sources, the bundle cache and static batching, kept as plain values.
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public string stateName;
        public float normalizedTime;

        public bool IsName(string name)
        {
            return stateName == name;
        }
    }

    // No animation clips exist: the host or a test sets the current state and its time.
    public class Animator : Behaviour
    {
        public string currentState;
        public float normalizedTime;
        private readonly System.Collections.Generic.Dictionary<string, bool> m_Bools = new System.Collections.Generic.Dictionary<string, bool>();

        public void SetBool(string name, bool value)
        {
            m_Bools[name] = value;
        }

        public bool GetBool(string name)
        {
            bool value;
            return m_Bools.TryGetValue(name, out value) && value;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { stateName = currentState, normalizedTime = normalizedTime };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool isPlaying;

        public void Play()
        {
            isPlaying = clip != null;
        }

        public void Pause()
        {
            isPlaying = false;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public static class Caching
    {
        public static bool ClearCache()
        {
            return true;
        }
    }

    public static class StaticBatchingUtility
    {
        public static void Combine(GameObject staticBatchRoot)
        {
        }
    }
}
