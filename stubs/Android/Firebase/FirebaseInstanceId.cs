// Stand-in for Xamarin.Firebase.Iid: an instance id and token made on the device and kept in its data folder.
using System;
using System.IO;
using System.Security.Cryptography;

namespace Firebase.Iid
{
    public class FirebaseInstanceIdService : Android.App.Service
    {
        public virtual void OnTokenRefresh() { }
    }

    public sealed class FirebaseInstanceId : Java.Lang.Object
    {
        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();
        static string FilePath => Path.Combine(Android.Host.Host.DataDir ?? Path.GetTempPath(), "firebase_iid.txt");

        string[] Load()
        {
            var l = File.Exists(FilePath) ? File.ReadAllLines(FilePath) : new string[0];
            if (l.Length == 2) return l;
            var id = Random(8); l = new[] { id, id + ":APA91b" + Random(105) };
            File.WriteAllLines(FilePath, l);
            return l;
        }

        static string Random(int bytes) => Convert.ToBase64String(RandomNumberGenerator.GetBytes(bytes)).TrimEnd('=').Replace('+', '-').Replace('/', '_');

        public string Id { get { lock (this) return Load()[0]; } }
        public string Token { get { lock (this) return Load()[1]; } }

        // Host: the device's `token` command makes a new token (same id) before it calls OnTokenRefresh.
        public string NewToken() { lock (this) { var id = Load()[0]; var t = id + ":APA91b" + Random(105); File.WriteAllLines(FilePath, new[] { id, t }); return t; } }
    }
}
