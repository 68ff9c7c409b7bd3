// Stand-in for the speaker (Plugin.SimpleAudioPlayer): keeps the loaded bytes and the
// play/pause/stop state.
using System.IO;

namespace Plugin.SimpleAudioPlayer
{
    public interface ISimpleAudioPlayer
    {
        double Volume { get; set; }

        bool IsPlaying { get; }

        bool Load(Stream audioStream);

        void Play();

        void Pause();

        void Stop();
    }

    public static class CrossSimpleAudioPlayer
    {
        public static ISimpleAudioPlayer CreateSimpleAudioPlayer() => new SpeakerPlayer();

        private class SpeakerPlayer : ISimpleAudioPlayer
        {
            private byte[] audio;

            public double Volume { get; set; }

            public bool IsPlaying { get; private set; }

            public bool Load(Stream audioStream)
            {
                var copy = new MemoryStream();
                audioStream.CopyTo(copy);
                audio = copy.ToArray();
                IsPlaying = false;
                return audio.Length > 0;
            }

            /// <summary>
            /// Plays no sound; IsPlaying stays true until Pause or Stop, while the plugin's turns
            /// false when the clip ends.
            /// </summary>
            public void Play() => IsPlaying = audio != null;

            public void Pause() => IsPlaying = false;

            public void Stop() => IsPlaying = false;
        }
    }
}
