// Stand-in for UnityEngine.AudioSource and AudioClip: settings and play state are stored; no sound is made.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public AudioClip()
        {
        }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }

        public bool loop { get; set; }

        public float pitch { get; set; } = 1f;

        public bool playOnAwake { get; set; } = true;

        // true from Play until Stop (clips do not run out here)
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        // The stand-in's record, not Unity's API: the clip of the last PlayOneShot (null before any),
        // so that sound effects can be observed.
        public AudioClip LastOneShot { get; private set; }

        // a one-shot does not change clip or isPlaying
        public void PlayOneShot(AudioClip clip)
        {
            LastOneShot = clip;
        }
    }
}
