// Stand-in for the Unity engine's AudioClip and AudioSource, written for this project's scripts; not
// the engine's code. No sound is made: playing a clip prints "sound: <clip name>" to Engine.Output.
namespace UnityEngine
{
    /// <summary>A sound asset; only its name is kept.</summary>
    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1f;
        public float volume = 1f;
        public bool loop;

        public void Play()
        {
            // As in the engine, a disabled source or one without a clip plays nothing.
            if (clip == null || !enabled || !gameObject.activeInHierarchy)
                return;
            Engine.Output("sound: " + clip.name);
        }

        public void Stop()
        {
        }
    }
}
