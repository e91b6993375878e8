// Stand-in for UnityEngine.AudioSource (Unity engine): holds its settings; Play and Stop make no sound.
namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool isPlaying => false;
        public void Play() { }
        public void Stop() { }
    }
}
