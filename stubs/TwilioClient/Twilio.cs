// Stand-in for com.twilio.client.Twilio of the Twilio Client SDK for Android (Xamarin binding TwilioClient.Android):
// SDK start-up and device creation; also the UI-thread hand-off and the backend replacement's address that the
// stand-in's device and connections share (TELTEVIO_BACKEND_URL, where the "Twilio cloud" of this machine lives).
using System;
using System.Net.Http;
using global::Android.Content;
using global::Android.OS;
using global::Android.Runtime;

namespace TwilioClient.Android
{
    public static class Twilio
    {
        public interface IInitListener : IJavaObject
        {
            void OnInitialized();
            void OnError(Java.Lang.Exception p0);
        }

        internal static readonly HttpClient Http = new HttpClient();
        internal static Context Context { get; private set; }

        public static void Initialize(Context context, IInitListener listener)
        {
            Context = context;
            Post(listener.OnInitialized);
        }

        public static Device CreateDevice(string capabilityToken, IDeviceListener listener) => new Device(capabilityToken, listener);

        internal static void Post(Action action) => new Handler(Looper.MainLooper).Post(action);

        /// <summary>URL of a path on the backend replacement; null when TELTEVIO_BACKEND_URL is not set.</summary>
        internal static string Backend(string path)
        {
            string root = Environment.GetEnvironmentVariable("TELTEVIO_BACKEND_URL");
            return root == null ? null : root.TrimEnd('/') + "/" + path;
        }
    }
}
