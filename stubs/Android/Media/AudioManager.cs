// Stand-in for Android.Media.AudioManager: the audio mode and speakerphone switch are kept (see Android.Host.Device.Audio).
namespace Android.Media
{
    public enum Mode { Normal = 0, InCommunication = 3 }

    public class AudioManager : Java.Lang.Object
    {
        internal static readonly AudioManager Instance = new AudioManager();
        public Mode Mode { get; set; }
        public bool SpeakerphoneOn { get; set; }
    }
}
