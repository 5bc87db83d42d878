// Stand-in for Android.Media.AudioManager: the audio mode and speakerphone switch are kept (see Android.Host.Device.Audio).
namespace Android.Media
{
    public enum Mode { Invalid = -2, Current = -1, Normal = 0, Ringtone = 1, InCall = 2, InCommunication = 3 }

    public class AudioManager : Java.Lang.Object
    {
        internal static readonly AudioManager Instance = new AudioManager();
        public Mode Mode { get; set; }
        public bool SpeakerphoneOn { get; set; }
        public bool MicrophoneMute { get; set; }
    }
}
