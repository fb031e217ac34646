// Stand-in for Unity's video player: as with Play On Awake, setting url plays it when the url
// answers; otherwise it stays stopped. No picture is decoded.
namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        private string videoUrl;
        private bool loaded;
        private bool muted;
        public RenderTexture targetTexture;
        public bool isPlaying { get; private set; }

        public string url
        {
            get { return videoUrl; }
            set
            {
                videoUrl = value;
                loaded = new WWW(value).error == null;
                isPlaying = loaded;
            }
        }

        public void Play() => isPlaying = loaded;
        public void Pause() => isPlaying = false;
        public void SetDirectAudioMute(ushort trackIndex, bool mute) => muted = mute;
        public bool GetDirectAudioMute(ushort trackIndex) => muted;
    }
}
