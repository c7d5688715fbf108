// Stand-in for Unity's platform services: Application, SystemInfo, Screen, Debug, WWW and their enums.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaLocalAreaNetwork
    }

    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch,
        English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic,
        Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian,
        Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese,
        Unknown
    }

    public enum KeyCode
    {
        Escape = 27
    }

    public static class Application
    {
        private static string persistentPath;
        private static string cachePath;

        // Folders the host gives (made when given); a fresh folder of this run until it does.
        public static string persistentDataPath
        {
            get { return persistentPath ??= RunFolder("persistent"); }
            set { persistentPath = Made(value); }
        }

        public static string temporaryCachePath
        {
            get { return cachePath ??= RunFolder("cache"); }
            set { cachePath = Made(value); }
        }

        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        // The game is an Android app.
        public static RuntimePlatform platform { get; } = RuntimePlatform.Android;

        public static string version { get; } = "1.0";

        public static SystemLanguage systemLanguage { get; } = MachineLanguage();

        public static void OpenURL(string url) => Console.WriteLine("[url] " + url);

        public static void ExternalCall(string functionName, params object[] args)
        {
            Console.WriteLine("[external] " + functionName + "(" + string.Join(", ", args.Select(a => Convert.ToString(a, CultureInfo.InvariantCulture))) + ")");
        }

        public static void Quit() => Console.WriteLine("[quit]");

        private static string RunFolder(string name) => Made(Path.Combine(Path.GetTempPath(), "unity-" + Environment.ProcessId, name));

        private static string Made(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }

        // The machine's language (its culture's English name), Unknown when it names none of them.
        private static SystemLanguage MachineLanguage()
        {
            CultureInfo culture = CultureInfo.CurrentUICulture;
            while (!culture.IsNeutralCulture && culture.Parent != culture && culture.Parent != CultureInfo.InvariantCulture)
            {
                culture = culture.Parent;
            }
            string englishName = culture.EnglishName.Split(' ')[0];
            return Enum.TryParse(englishName, out SystemLanguage language) ? language : SystemLanguage.Unknown;
        }
    }

    public static class SystemInfo
    {
        // The machine's product name, or its host name when it has none.
        public static string deviceModel
        {
            get
            {
                const string productFile = "/sys/devices/virtual/dmi/id/product_name";
                string product = File.Exists(productFile) ? File.ReadAllText(productFile).Trim() : "";
                return product.Length > 0 ? product : Environment.MachineName;
            }
        }

        // The system's family and version, then its own description, e.g. "Linux 6.1.0.0 Debian GNU/Linux 12 (bookworm)".
        public static string operatingSystem
        {
            get
            {
                string family = OperatingSystem.IsWindows() ? "Windows" : OperatingSystem.IsMacOS() ? "Mac OS X" : OperatingSystem.IsLinux() ? "Linux" : "Unix";
                return family + " " + Environment.OSVersion.Version + " " + RuntimeInformation.OSDescription;
            }
        }

        // A hash of the machine id (of the host name when the machine has none).
        public static string deviceUniqueIdentifier
        {
            get
            {
                const string idFile = "/etc/machine-id";
                string id = File.Exists(idFile) ? File.ReadAllText(idFile).Trim() : "";
                byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(id.Length > 0 ? id : Environment.MachineName));
                return Convert.ToHexString(hash).ToLowerInvariant();
            }
        }
    }

    public static class Screen
    {
        // A portrait phone screen.
        public static int width => 1080;
        public static int height => 1920;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("[warning] " + message);
        public static void LogError(object message) => Console.WriteLine("[error] " + message);
    }

    public class WWW
    {
        public static string EscapeURL(string s) => Uri.EscapeDataString(s);
    }
}
