// Stand-in for the Unity engine: sound clips and a source that plays them in game time.
namespace UnityEngine
{
    public class AudioClip
    {
        public string name;
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => (float)samples / frequency;
        float[] data;

        /// <summary>A silent clip of that many samples a channel, until SetData fills it.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };

        /// <summary>Interleaved samples, -1..1.</summary>
        public bool SetData(float[] samples, int offsetSamples)
        {
            data ??= new float[this.samples * channels];
            samples.CopyTo(data, offsetSamples * channels);
            return true;
        }

        internal float Sample(int index, int channel)
        {
            int at = index * channels + channel;
            return data != null && index >= 0 && index < samples && channel < channels ? data[at] : 0;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        float time;
        bool playing;

        public bool isPlaying => playing;

        /// <summary>Plays the clip from its start; nothing while its object is hidden.</summary>
        public void Play()
        {
            if (clip == null || !gameObject.activeInHierarchy) return;
            time = 0;
            playing = true;
            Engine.Show(gameObject, "plays " + clip.name);
        }

        public void Stop() => playing = false;

        /// <summary>Fills the array with the clip's samples from the play position on; zeros when nothing plays.</summary>
        public void GetOutputData(float[] samples, int channel)
        {
            int position = (int)(time * (clip?.frequency ?? 0));
            for (int i = 0; i < samples.Length; i++)
                samples[i] = playing ? clip.Sample(position + i, channel) : 0;
        }

        internal override void Advance(float deltaTime)
        {
            if (!playing) return;
            time += deltaTime;
            if (time >= clip.length) playing = false;
        }
    }
}
