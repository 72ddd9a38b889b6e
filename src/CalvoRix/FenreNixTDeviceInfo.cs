/*
 * Collects app, account, network, clock, language and hardware details into a flat
 * string-to-string map, and GetDeviceInfo serializes that map to JSON. Most hardware and OS
 * accessors save their first non-empty reading in a matching static field and return it
 * afterwards. A reading that comes back empty is fetched again on the next call, because the cache
 * test is FenreNixUtils.IsStrEmpty. The user ID, network type, clock, languages, IDs and the
 * GHClient trace values are read fresh on every call. The user ID depends on the login result
 * cached by FenreNixTLogin.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace CalvoRix
{
    public class FenreNixTDeviceInfo : FenreNixTDeviceInfoApi
    {
        /// <summary>
        /// JSON property names in the GetDeviceInfo output. Each one is added to the map with
        /// Dictionary.Add, so two keys with the same text would make that call throw.
        /// </summary>
        static string device_key_app_trace_id = "app_trace_id";
        static string device_key_app_trace_id_set_time = "app_trace_id_set_time";
        static string device_key_app_run_start_id = "app_run_start_id";
        static string device_key_app_run_start_id_set_time = "app_run_start_id_set_time";
        static string device_key_app_version = "app_version";
        static string device_key_fenrenix_app_id = "fenrenix_app_id";
        static string device_key_calvorix_version = "calvorix_version";
        static string device_key_fenrenix_userid = "fenrenix_userid";
        static string device_key_network_type = "network_type";
        static string device_key_system_local_time = "system_local_time";
        static string device_key_system_language = "system_language";
        static string device_key_system_language_process = "system_language_process";
        static string device_key_system_version_release = "system_version_release";
        static string device_key_hardware_rom_size = "hardware_rom_size";
        static string device_key_hardware_disk_size = "hardware_disk_size";
        static string device_key_pc_device_model = "pc_device_model";
        static string device_key_pc_device_name = "pc_device_name";
        static string device_key_pc_device_type = "pc_device_type";
        static string device_key_pc_device_unique_identifier = "pc_device_unique_identifier";
        static string device_key_pc_graphics_device_id = "pc_graphics_device_id";
        static string device_key_pc_graphics_device_name = "pc_graphics_device_name";
        static string device_key_pc_graphics_device_vendor = "pc_graphics_device_vendor";
        static string device_key_pc_graphics_device_vendor_id = "pc_graphics_device_vendor_id";
        static string device_key_pc_graphics_memory_size = "pc_graphics_memory_size";
        static string device_key_pc_graphics_multi_threaded = "pc_graphics_multi_threaded";
        static string device_key_pc_operating_system = "pc_operating_system";
        static string device_key_pc_processor_count = "pc_processor_count";
        static string device_key_pc_processor_frequency = "pc_processor_frequency";
        static string device_key_pc_processor_type = "pc_processor_type";
        
        /// <summary>
        /// Per-process caches for the accessors below. An empty string means the value has not been
        /// read yet, or it read as empty and will be read again.
        /// </summary>
        static string device_value_app_version = "";
        static string device_value_system_local_time = "";
        static string device_value_system_version_release = "";
        static string device_value_hardware_rom_size = "";
        static string device_value_hardware_disk_size = "";
        static string device_value_pc_device_model = "";
        static string device_value_pc_device_name = "";
        static string device_value_pc_device_type = "";
        static string device_value_pc_device_unique_identifier = "";
        static string device_value_pc_graphics_device_id = "";
        static string device_value_pc_graphics_device_name = "";
        static string device_value_pc_graphics_device_vendor = "";
        static string device_value_pc_graphics_device_vendor_id = "";
        static string device_value_pc_graphics_memory_size = "";
        static string device_value_pc_graphics_multi_threaded = "";
        static string device_value_pc_operating_system = "";
        static string device_value_pc_processor_count = "";
        static string device_value_pc_processor_frequency = "";
        static string device_value_pc_processor_type = "";

        /// <summary>
        /// Builds a new map on each call, so cached hardware values are reused but the time,
        /// network and login fields reflect the moment of the call.
        /// </summary>
        public static string GetDeviceInfo()
        {
            Dictionary<string, string> dicDeviceInfo = new Dictionary<string, string>();

            // The trace and run-start values come straight from GHClient on each call. This class
            // does not cache them.
            dicDeviceInfo.Add(device_key_app_trace_id, GHClient.app_trace_id());
            dicDeviceInfo.Add(device_key_app_trace_id_set_time, GHClient.app_trace_id_set_time());
            dicDeviceInfo.Add(device_key_app_run_start_id, GHClient.app_run_start_id());
            dicDeviceInfo.Add(device_key_app_run_start_id_set_time, GHClient.app_run_start_id_set_time());
            dicDeviceInfo.Add(device_key_app_version, app_version());
            dicDeviceInfo.Add(device_key_fenrenix_app_id, fenrenix_app_id());
            dicDeviceInfo.Add(device_key_calvorix_version, calvorix_version());
            dicDeviceInfo.Add(device_key_fenrenix_userid, fenrenix_userid());
            dicDeviceInfo.Add(device_key_network_type, network_type());
            dicDeviceInfo.Add(device_key_system_local_time, system_local_time());
            dicDeviceInfo.Add(device_key_system_language, system_language());
            dicDeviceInfo.Add(device_key_system_language_process, system_language_process());
            dicDeviceInfo.Add(device_key_system_version_release, system_version_release());
            dicDeviceInfo.Add(device_key_hardware_rom_size, hardware_rom_size());
            dicDeviceInfo.Add(device_key_hardware_disk_size, hardware_disk_size());
            dicDeviceInfo.Add(device_key_pc_device_model, pc_device_model());
            dicDeviceInfo.Add(device_key_pc_device_name, pc_device_name());
            dicDeviceInfo.Add(device_key_pc_device_type, pc_device_type());
            dicDeviceInfo.Add(device_key_pc_device_unique_identifier, pc_device_unique_identifier());
            dicDeviceInfo.Add(device_key_pc_graphics_device_id, pc_graphics_device_id());
            dicDeviceInfo.Add(device_key_pc_graphics_device_name, pc_graphics_device_name());
            dicDeviceInfo.Add(device_key_pc_graphics_device_vendor, pc_graphics_device_vendor());
            dicDeviceInfo.Add(device_key_pc_graphics_device_vendor_id, pc_graphics_device_vendor_id());
            dicDeviceInfo.Add(device_key_pc_graphics_memory_size, pc_graphics_memory_size());
            dicDeviceInfo.Add(device_key_pc_graphics_multi_threaded, pc_graphics_multi_threaded());
            dicDeviceInfo.Add(device_key_pc_operating_system, pc_operating_system());
            dicDeviceInfo.Add(device_key_pc_processor_count, pc_processor_count());
            dicDeviceInfo.Add(device_key_pc_processor_frequency, pc_processor_frequency());
            dicDeviceInfo.Add(device_key_pc_processor_type, pc_processor_type());
            
            // Every value is a string in the output, including numbers and booleans. For example,
            // a four-core machine gives "pc_processor_count":"4" rather than a JSON number.
            string str = JsonConvert.SerializeObject(dicDeviceInfo);
            // The whole payload, including device name and unique identifier, goes to the log on
            // every call.
            GHDebug.Log("设备信息：" + str);
            return str;
        }

        /// <summary>
        /// App版本对应的名称
        /// </summary>
        /// <returns></returns>
        public static string app_version()
        {
            // Application.version does not change while the app runs, so the first read is stored
            // and reused.
            if (FenreNixUtils.IsStrEmpty(device_value_app_version))
            {
                device_value_app_version = Application.version;
            }
            return device_value_app_version;
        }

        /// <summary>
        /// 慧玩的APP ID，由GHome支撑分配
        /// </summary>
        /// <returns></returns>
        public static string fenrenix_app_id()
        {
            // Read from GHConfig on every call, without caching.
            return GHConfig.APP_ID;
        }

        /// <summary>
        /// 慧玩SDK版本号
        /// </summary>
        /// <returns></returns>
        public static string calvorix_version()
        {
            return GHConfig.GH_VERSION;
        }

        /// <summary>
        /// 玩家的ID
        /// </summary>
        /// <returns></returns>
        public static string fenrenix_userid()
        {
            // With no cached login result this returns an empty string. That covers three cases:
            // before any login, after Logout, and after a failed login, because only a successful
            // Login is cached.
            if (FenreNixTLogin.GetLoginRet() == null)
            {
                return "";
            }
            else
            {
                // Once logged in, the ID is taken from GHLoginLocalData, not from the userid field
                // of the cached FenreNixTLoginRet.
                string userId = GHLoginLocalData.GetLoginInfo().userid;
                // A null user ID is reported as an empty string, so the JSON field is never null
                // here.
                if (userId != null)
                {
                    return userId;
                }
            }

            return "";
        }

        /// <summary>
        /// 当前的网络连接类型
        /// </summary>
        /// <returns></returns>
        public static string network_type()
        {
            
            // Maps the reachability enum to its member name. For example, Wi-Fi or cable reports
            // "ReachableViaLocalAreaNetwork". The property is read again for each comparison.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                return "NotReachable";
            }
            else if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
            {
                return "ReachableViaLocalAreaNetwork";
            }
            else if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
            {
                return "ReachableViaCarrierDataNetwork";
            }

            // Any reachability value outside the three above yields an empty string.
            return "";
        }

        /// <summary>
        /// 客户端收到此次请求的时间（ISO 8601格式）
        /// </summary>
        /// <returns></returns>
        public static string system_local_time()
        {
            // The round-trip "o" format gives seven fractional-second digits. Because DateTime.Now
            // has Kind Local, it also adds the local UTC offset, so the server can recover both
            // the instant and the client's zone.
            return DateTime.Now.ToString("o", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 游戏内配置的语言种类
        /// </summary>
        /// <returns></returns>
        public static string system_language()
        {
            // Returns the SystemLanguage enum name that Unity reports for the device, for example
            // "English" or "ChineseSimplified".
            return Application.systemLanguage.ToString();
        }

        /// <summary>
        /// 当前进程的unicode区域性(Locale)名称
        /// </summary>
        /// <returns></returns>
        public static string system_language_process()
        {
            // Returns the culture name, such as "en-US" or "zh-CN". The invariant culture has an
            // empty name, so this can be an empty string.
            return CultureInfo.CurrentUICulture.Name;
        }

        /// <summary>
        /// 玩家设备的操作系统版本,和操作系统名字
        /// </summary>
        /// <returns></returns>
        public static string system_version_release()
        {
            // Reads the same SystemInfo.operatingSystem as pc_operating_system. The two are cached
            // separately, so the payload carries the same text under two keys.
            if (FenreNixUtils.IsStrEmpty(device_value_system_version_release))
            {
                device_value_system_version_release = SystemInfo.operatingSystem;
            }
            return device_value_system_version_release;
        }

        /// <summary>
        /// 玩家设备的硬件系统总内存 单位为MB
        /// </summary>
        /// <returns></returns>
        public static string hardware_rom_size()
        {
            if (FenreNixUtils.IsStrEmpty(device_value_hardware_rom_size))
            {
                // SystemInfo.systemMemorySize is whole megabytes, so a 16 GB machine reports a
                // number near "16384".
                device_value_hardware_rom_size = SystemInfo.systemMemorySize.ToString();
            }
            return device_value_hardware_rom_size;
        }

        /// <summary>
        /// 玩家设备的磁盘大小Map For（DriveInfo.GetDrives）并用JSON数据进行序列化
        /// </summary>
        /// <returns></returns>
        public static string hardware_disk_size()
        {
            // The drive scan runs once per process. An empty result still serializes to "{}",
            // which is non-empty, so it is cached too.
            if (FenreNixUtils.IsStrEmpty(device_value_hardware_disk_size))
            {
                DriveInfo[] allDrives = DriveInfo.GetDrives();
                Dictionary<string, string> dicDriveNameTotalSize = new Dictionary<string, string>();
                foreach (DriveInfo info_t in allDrives)
                {
                    // Drives that are not ready, such as an empty optical drive, are skipped.
                    // Querying their size would fail.
                    if (info_t.IsReady)
                    {
                        // The key is the drive root name and the value is its total size in bytes,
                        // as decimal text. The indexer overwrites a repeated name instead of
                        // throwing.
                        dicDriveNameTotalSize[info_t.Name] = info_t.TotalSize.ToString();
                    }
                }
                // The drive map becomes a JSON string that GetDeviceInfo nests as a plain string
                // value. In the final payload it appears escaped, for example
                // "{\"C:\\\\\":\"512110190592\"}".
                device_value_hardware_disk_size = JsonConvert.SerializeObject(dicDriveNameTotalSize);
            }
            return device_value_hardware_disk_size;
        }

        /// <summary>
        /// 玩家设备的设备型号
        /// </summary>
        /// <returns></returns>
        public static string pc_device_model()
        {
            if (FenreNixUtils.IsStrEmpty(device_value_pc_device_model))
            {
                // Cached after the first non-empty read. Unity reports the hardware model string
                // here.
                device_value_pc_device_model = SystemInfo.deviceModel;
            }
            return device_value_pc_device_model;
        }

        /// <summary>
        /// 玩家设备的设备名称
        /// </summary>
        /// <returns></returns>
        public static string pc_device_name()
        {
            if (FenreNixUtils.IsStrEmpty(device_value_pc_device_name))
            {
                // The device name is the user-visible computer name. Once read, the cached copy is
                // kept even if the name changes later.
                device_value_pc_device_name = SystemInfo.deviceName;
            }
            return device_value_pc_device_name;
        }

        /// <summary>
        /// 玩家设备的设备种类
        /// </summary>
        /// <returns></returns>
        public static string pc_device_type()
        {
            if (FenreNixUtils.IsStrEmpty(device_value_pc_device_type))
            {
                // Stores the DeviceType enum name, such as "Desktop" or "Handheld".
                device_value_pc_device_type = SystemInfo.deviceType.ToString();
            }
            return device_value_pc_device_type;
        }

        /// <summary>
        /// 玩家设备的唯一识别号
        /// </summary>
        /// <returns></returns>
        public static string pc_device_unique_identifier()
        {
            if (FenreNixUtils.IsStrEmpty(device_value_pc_device_unique_identifier))
            {
                // Unity's per-device identifier string, cached after the first non-empty read.
                device_value_pc_device_unique_identifier = SystemInfo.deviceUniqueIdentifier;
            }
            return device_value_pc_device_unique_identifier;
        }

        /// <summary>
        /// 玩家设备的图形设备id
        /// </summary>
        /// <returns></returns>
        public static string pc_graphics_device_id()
        {
            if (FenreNixUtils.IsStrEmpty(device_value_pc_graphics_device_id))
            {
                // The integer graphics device ID becomes decimal text. A zero ID still gives "0",
                // which is non-empty and therefore cached.
                device_value_pc_graphics_device_id = SystemInfo.graphicsDeviceID.ToString();
            }
            return device_value_pc_graphics_device_id;
        }

        /// <summary>
        /// 玩家设备的图形设备名称
        /// </summary>
        /// <returns></returns>
        public static string pc_graphics_device_name()
        {
            if (FenreNixUtils.IsStrEmpty(device_value_pc_graphics_device_name))
            {
                // The GPU name as Unity reports it, cached after the first non-empty read.
                device_value_pc_graphics_device_name = SystemInfo.graphicsDeviceName;
            }
            return device_value_pc_graphics_device_name;
        }

        /// <summary>
        /// 玩家设备的图形设备提供商
        /// </summary>
        /// <returns></returns>
        public static string pc_graphics_device_vendor()
        {
            if (FenreNixUtils.IsStrEmpty(device_value_pc_graphics_device_vendor))
            {
                // The GPU vendor name as Unity reports it, cached after the first non-empty read.
                device_value_pc_graphics_device_vendor = SystemInfo.graphicsDeviceVendor;
            }
            return device_value_pc_graphics_device_vendor;
        }

        /// <summary>
        /// 玩家设备的图形设备提供商的ID
        /// </summary>
        /// <returns></returns>
        public static string pc_graphics_device_vendor_id()
        {
            if (FenreNixUtils.IsStrEmpty(device_value_pc_graphics_device_vendor_id))
            {
                // The integer vendor ID becomes decimal text, for example "4318" for a vendor
                // whose PCI ID is 0x10DE.
                device_value_pc_graphics_device_vendor_id = SystemInfo.graphicsDeviceVendorID.ToString();
            }
            return device_value_pc_graphics_device_vendor_id;
        }

        /// <summary>
        /// 玩家设备的图形设备内存大小 单位为MB
        /// </summary>
        /// <returns></returns>
        public static string pc_graphics_memory_size()
        {
            if (FenreNixUtils.IsStrEmpty(device_value_pc_graphics_memory_size))
            {
                // SystemInfo.graphicsMemorySize is in megabytes, so a 4 GB card reports a number
                // near "4096".
                device_value_pc_graphics_memory_size = SystemInfo.graphicsMemorySize.ToString();
            }
            return device_value_pc_graphics_memory_size;
        }

        /// <summary>
        /// 玩家设备的图形设备是否多线程渲染
        /// </summary>
        /// <returns></returns>
        public static string pc_graphics_multi_threaded()
        {
            if (FenreNixUtils.IsStrEmpty(device_value_pc_graphics_multi_threaded))
            {
                // bool.ToString gives "True" or "False" with a capital first letter, not JSON true
                // or false.
                device_value_pc_graphics_multi_threaded = SystemInfo.graphicsMultiThreaded.ToString();
            }
            return device_value_pc_graphics_multi_threaded;
        }

        /// <summary>
        /// 玩家设备的操作系统名字和操作系统版本
        /// </summary>
        /// <returns></returns>
        public static string pc_operating_system()
        {
            if (FenreNixUtils.IsStrEmpty(device_value_pc_operating_system))
            {
                // The same source as system_version_release, kept in its own cache field.
                device_value_pc_operating_system = SystemInfo.operatingSystem;
            }
            return device_value_pc_operating_system;
        }

        /// <summary>
        /// 玩家设备CPU核心数
        /// </summary>
        /// <returns></returns>
        public static string pc_processor_count()
        {
            if (FenreNixUtils.IsStrEmpty(device_value_pc_processor_count))
            {
                // The count of logical processors that Unity reports, as decimal text.
                device_value_pc_processor_count = SystemInfo.processorCount.ToString();
            }
            return device_value_pc_processor_count;
        }

        /// <summary>
        /// 玩家设备CPU频率
        /// </summary>
        /// <returns></returns>
        public static string pc_processor_frequency()
        {
            if (FenreNixUtils.IsStrEmpty(device_value_pc_processor_frequency))
            {
                // Unity reports the processor frequency in MHz, so a 3.6 GHz CPU gives "3600".
                device_value_pc_processor_frequency = SystemInfo.processorFrequency.ToString();
            }
            return device_value_pc_processor_frequency;
        }

        /// <summary>
        /// 玩家设备CPU类型
        /// </summary>
        /// <returns></returns>
        public static string pc_processor_type()
        {
            if (FenreNixUtils.IsStrEmpty(device_value_pc_processor_type))
            {
                // The processor description string from Unity, cached after the first non-empty
                // read.
                device_value_pc_processor_type = SystemInfo.processorType;
            }
            return device_value_pc_processor_type;
        }
    }
}
