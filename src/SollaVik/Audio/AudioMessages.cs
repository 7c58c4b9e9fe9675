namespace SollaVik.Audio
{
    /// <summary>
    /// Audio requests sent through Messenger. Nothing in this project plays them.
    /// </summary>
    public class AudioMessages
    {
        public class CPlayAudio : iMessage
        {
            public string path;
            public MixerChannels channel;
            public bool isLooping;
            public float delay;
        }

        public class CStopAudio : iMessage
        {
            public string path;
        }
    }
}
