// Stand-ins for the Plugin.Settings, Plugin.Connectivity and Plugin.DeviceInfo packages, which no
// registry here serves: settings kept in a file in the user's local application data, connectivity
// read from this machine's network interfaces, and this machine's id.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using Newtonsoft.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue, string fileName = null);
        bool AddOrUpdateValue(string key, string value, string fileName = null);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new FileSettings();
    }

    class FileSettings : ISettings
    {
        readonly string _path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BelbeVo", "settings.json");
        Dictionary<string, string> _values;

        Dictionary<string, string> Values
        {
            get
            {
                if (_values == null)
                {
                    _values = File.Exists(_path)
                        ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(_path))
                        : new Dictionary<string, string>();
                }
                return _values;
            }
        }

        /// <summary>
        /// The fileName argument is ignored: every key lives in one JSON file. The real plugin
        /// stores keys in the named preferences file when fileName is given.
        /// </summary>
        public string GetValueOrDefault(string key, string defaultValue, string fileName = null)
        {
            return Values.TryGetValue(key, out var value) ? value : defaultValue;
        }

        public bool AddOrUpdateValue(string key, string value, string fileName = null)
        {
            Values[key] = value;
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            File.WriteAllText(_path, JsonConvert.SerializeObject(Values));
            return true;
        }
    }
}

namespace Plugin.Connectivity
{
    public class Connectivity
    {
        public bool IsConnected => NetworkInterface.GetAllNetworkInterfaces().Any(n =>
            n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback);
    }

    public static class CrossConnectivity
    {
        public static Connectivity Current { get; } = new Connectivity();
    }
}

namespace Plugin.DeviceInfo
{
    public class DeviceInfo
    {
        public string Id => File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
    }

    public static class CrossDeviceInfo
    {
        public static DeviceInfo Current { get; } = new DeviceInfo();
    }
}
