// Stand-in for Unity's Application, SystemInfo, Screen, Debug and PlayerPrefs: values are read from
// this machine (with no graphics device, as Unity reports then); PlayerPrefs is a JSON file under
// Application.persistentDataPath, which the UNITY_PERSISTENT_DATA_PATH environment variable moves.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork,
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch,
        English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic,
        Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese,
        Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
        Hungarian = Hugarian,
    }

    public enum DeviceType
    {
        Unknown,
        Handheld,
        Console,
        Desktop,
    }

    public static class Application
    {
        /// <summary>
        /// Unity returns the version set in Player Settings, but this stub reads the entry
        /// assembly's informational version with everything from a '+' cut off, falls back to the
        /// assembly version, and then to "1.0".
        /// </summary>
        public static string version
        {
            get
            {
                Assembly entry = Assembly.GetEntryAssembly();
                string v = entry?.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion;
                if (!string.IsNullOrEmpty(v))
                {
                    return v.Split('+')[0];
                }
                return entry?.GetName().Version?.ToString() ?? "1.0";
            }
        }

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    string product = Assembly.GetEntryAssembly()?.GetName().Name ?? "Unity";
                    // Unity builds this path from the company and product names in Player
                    // Settings, but this stub always uses DefaultCompany plus the entry assembly's
                    // name, or "Unity" when there is no entry assembly.
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", "DefaultCompany", product);
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static NetworkReachability internetReachability
        {
            get
            {
                NetworkReachability result = NetworkReachability.NotReachable;
                foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (ni.OperationalStatus != OperationalStatus.Up || ni.NetworkInterfaceType == NetworkInterfaceType.Loopback
                        || ni.GetIPProperties().UnicastAddresses.Count == 0)
                    {
                        continue;
                    }
                    if (ni.NetworkInterfaceType == NetworkInterfaceType.Wwanpp || ni.NetworkInterfaceType == NetworkInterfaceType.Wwanpp2
                        || ni.NetworkInterfaceType == NetworkInterfaceType.Ppp)
                    {
                        result = NetworkReachability.ReachableViaCarrierDataNetwork;
                        continue;
                    }
                    return NetworkReachability.ReachableViaLocalAreaNetwork;
                }
                return result;
            }
        }

        public static SystemLanguage systemLanguage
        {
            get
            {
                CultureInfo culture = CultureInfo.CurrentUICulture;
                string lang = culture.TwoLetterISOLanguageName;
                if (lang == "zh")
                {
                    string n = culture.Name;
                    return n.Contains("Hant") || n.EndsWith("TW") || n.EndsWith("HK") || n.EndsWith("MO")
                        ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                }
                if (lang == "sr" || lang == "hr" || lang == "bs")
                {
                    return SystemLanguage.SerboCroatian;
                }
                if (lang == "hu")
                {
                    return SystemLanguage.Hungarian;
                }
                if (lang == "nb" || lang == "nn" || lang == "no")
                {
                    return SystemLanguage.Norwegian;
                }
                string english = culture.IsNeutralCulture || culture.Parent == null ? culture.EnglishName : culture.Parent.EnglishName;
                foreach (SystemLanguage l in Enum.GetValues(typeof(SystemLanguage)))
                {
                    if (l != SystemLanguage.Unknown && l != SystemLanguage.Chinese && english.StartsWith(l.ToString(), StringComparison.OrdinalIgnoreCase))
                    {
                        return l;
                    }
                }
                return SystemLanguage.Unknown;
            }
        }
    }

    public static class SystemInfo
    {
        public static string operatingSystem
        {
            get { return RuntimeInformation.OSDescription + (Environment.Is64BitOperatingSystem ? " 64bit" : ""); }
        }

        public static string deviceModel
        {
            get
            {
                string product = ReadFirstLine("/sys/class/dmi/id/product_name");
                string vendor = ReadFirstLine("/sys/class/dmi/id/sys_vendor");
                if (string.IsNullOrEmpty(product))
                {
                    return "PC";
                }
                return string.IsNullOrEmpty(vendor) ? product : product + " (" + vendor + ")";
            }
        }

        public static string deviceName
        {
            get { return Environment.MachineName; }
        }

        public static DeviceType deviceType
        {
            get { return DeviceType.Desktop; }
        }

        /// <summary>A stable id for this machine: SHA-1 of /etc/machine-id (or of the host name).</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string id = ReadFirstLine("/etc/machine-id") ?? ReadFirstLine("/var/lib/dbus/machine-id") ?? Environment.MachineName;
                byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(id));
                return Convert.ToHexString(hash).ToLowerInvariant();
            }
        }

        public static int graphicsDeviceID
        {
            get { return 0; }
        }

        public static string graphicsDeviceName
        {
            get { return "Null Device"; }
        }

        public static string graphicsDeviceVendor
        {
            get { return ""; }
        }

        public static int graphicsDeviceVendorID
        {
            get { return 0; }
        }

        public static int graphicsMemorySize
        {
            get { return 0; }
        }

        public static bool graphicsMultiThreaded
        {
            get { return false; }
        }

        public static int processorCount
        {
            get { return Environment.ProcessorCount; }
        }

        /// <summary>MHz from /proc/cpuinfo; 0 if unknown.</summary>
        public static int processorFrequency
        {
            get
            {
                string mhz = CpuInfo("cpu MHz");
                return double.TryParse(mhz, NumberStyles.Float, CultureInfo.InvariantCulture, out double v) ? (int)Math.Round(v) : 0;
            }
        }

        public static string processorType
        {
            get { return CpuInfo("model name") ?? RuntimeInformation.ProcessArchitecture.ToString(); }
        }

        /// <summary>MB from /proc/meminfo.</summary>
        public static int systemMemorySize
        {
            get
            {
                try
                {
                    string line = File.ReadLines("/proc/meminfo").FirstOrDefault(l => l.StartsWith("MemTotal:"));
                    string kb = line?.Substring(9).Trim().Split(' ')[0];
                    return kb != null ? (int)(long.Parse(kb) / 1024) : 0;
                }
                catch (IOException)
                {
                    return 0;
                }
            }
        }

        private static string CpuInfo(string key)
        {
            try
            {
                foreach (string line in File.ReadLines("/proc/cpuinfo"))
                {
                    int colon = line.IndexOf(':');
                    if (colon > 0 && line.Substring(0, colon).Trim() == key)
                    {
                        return line.Substring(colon + 1).Trim();
                    }
                }
            }
            catch (IOException)
            {
            }
            return null;
        }

        private static string ReadFirstLine(string path)
        {
            try
            {
                string s = File.Exists(path) ? File.ReadLines(path).FirstOrDefault()?.Trim() : null;
                return string.IsNullOrEmpty(s) ? null : s;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return null;
            }
        }
    }

    /// <summary>No display: 640 x 480.</summary>
    public static class Screen
    {
        /// <summary>
        /// Unity reports the current screen or window width in pixels, but this stub always answers
        /// 640, whatever the display.
        /// </summary>
        public static int width
        {
            get { return 640; }
        }

        public static int height
        {
            get { return 480; }
        }
    }

    /// <summary>Writes to standard output.</summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Console.WriteLine("Exception: " + exception);
        }
    }

    /// <summary>
    /// Only string and int values exist here, while Unity's PlayerPrefs also stores floats and
    /// offers HasKey, DeleteKey, DeleteAll and Save.
    /// </summary>
    public static class PlayerPrefs
    {
        private static string s_File;
        private static Dictionary<string, object> s_Values = new Dictionary<string, object>();

        /// <summary>The values of the file under the current persistentDataPath, reloaded when it moves.</summary>
        private static Dictionary<string, object> Values
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (file != s_File)
                {
                    s_File = file;
                    s_Values = new Dictionary<string, object>();
                    if (File.Exists(file))
                    {
                        // Strings stay as they were written (no date parsing).
                        JObject values = JsonConvert.DeserializeObject<JObject>(File.ReadAllText(file), new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
                        foreach (JProperty p in values.Properties())
                        {
                            s_Values[p.Name] = p.Value.Type == JTokenType.Integer ? (object)(int)p.Value
                                : p.Value.Type == JTokenType.Float ? (object)(float)p.Value : (string)p.Value;
                        }
                    }
                }
                return s_Values;
            }
        }

        /// <summary>
        /// Each SetString or SetInt rewrites the whole JSON file at once, whereas Unity holds
        /// changes in memory until PlayerPrefs.Save or a normal quit.
        /// </summary>
        private static void Write()
        {
            File.WriteAllText(s_File, JsonConvert.SerializeObject(s_Values, Formatting.Indented));
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value ?? "";
            Write();
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            Write();
        }
    }
}
