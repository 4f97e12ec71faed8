// Stand-in for Mono.Android (Xamarin's Android framework): contexts, resources, bundles, package
// info, Wi-Fi, the UI thread, and the small Runtime, Util, Graphics and Java names the app uses.
// Only the members the app calls, each doing what Android does for them.
namespace Android.Content
{
    /// <summary>
    /// Access to the app's resources and system services.
    /// </summary>
    public class Context : Java.Lang.Object
    {
        public const string WifiService = "wifi";

        /// <summary>
        /// The app's resources, read from the files beside the app's assembly.
        /// </summary>
        public virtual Android.Content.Res.Resources Resources
        {
            get { return Android.Content.Res.Resources.App; }
        }

        public virtual object GetSystemService(string name)
        {
            return name == WifiService ? new Android.Net.Wifi.WifiManager() : null;
        }
    }
}

namespace Android.Content.Res
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Xml;

    /// <summary>
    /// The app's R file (its Resource class) and its resource files: layouts, strings.xml,
    /// colors.xml and AndroidManifest.xml, copied beside the app's assembly.
    /// </summary>
    public class Resources
    {
        private static Resources s_app;
        private readonly Dictionary<string, Dictionary<string, int>> m_ids = new Dictionary<string, Dictionary<string, int>>();
        private readonly Dictionary<string, string> m_strings = new Dictionary<string, string>();
        private readonly Dictionary<string, int> m_colors = new Dictionary<string, int>();
        private readonly string m_folder;

        /// <summary>
        /// The resources of the app whose assembly holds the Resource class.
        /// </summary>
        public static Resources App
        {
            get { return s_app; }
        }

        /// <summary>
        /// Loads the app's resources once; the host calls this before it starts the activity.
        /// </summary>
        public static void Load(Assembly app)
        {
            if (s_app == null || s_app.Assembly != app)
            {
                s_app = new Resources(app);
            }
        }

        private Resources(Assembly app)
        {
            Assembly = app;
            m_folder = Path.GetDirectoryName(new Uri(app.CodeBase).LocalPath);
            Type r = app.GetTypes().First(t => t.Name == "Resource" && t.GetNestedType("Layout") != null);
            foreach (Type kind in r.GetNestedTypes())
            {
                Dictionary<string, int> names = new Dictionary<string, int>();
                foreach (FieldInfo f in kind.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    if (f.IsLiteral) names[f.Name] = (int)f.GetRawConstantValue();
                }
                m_ids[kind.Name] = names;
            }
            XmlDocument strings = LoadXml(Path.Combine("Resources", "values", "strings.xml"));
            foreach (XmlElement e in strings.DocumentElement.GetElementsByTagName("string"))
            {
                m_strings[e.GetAttribute("name")] = e.InnerText;
            }
            XmlDocument colors = LoadXml(Path.Combine("Resources", "values", "colors.xml"));
            foreach (XmlElement e in colors.DocumentElement.GetElementsByTagName("color"))
            {
                m_colors[e.GetAttribute("name")] = (int)Convert.ToUInt32(e.InnerText.Trim().TrimStart('#'), 16);
            }
            XmlDocument manifest = LoadXml("AndroidManifest.xml");
            PackageName = manifest.DocumentElement.GetAttribute("package");
            VersionName = manifest.DocumentElement.GetAttribute("versionName", "http://schemas.android.com/apk/res/android");
        }

        public Assembly Assembly { get; private set; }

        public string PackageName { get; private set; }

        public string VersionName { get; private set; }

        /// <summary>
        /// Reads a file that lies beside the app's assembly.
        /// </summary>
        public XmlDocument LoadXml(string relativePath)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(m_folder, relativePath));
            return doc;
        }

        /// <summary>
        /// The id of a resource by kind ("Id", "Layout", "Drawable", "String", "Color") and name.
        /// </summary>
        public int GetIdentifier(string name, string kind)
        {
            int id;
            return m_ids.ContainsKey(kind) && m_ids[kind].TryGetValue(name, out id) ? id : 0;
        }

        /// <summary>
        /// The name of a resource id of a kind, or null.
        /// </summary>
        public string GetResourceEntryName(int id, string kind)
        {
            return m_ids.ContainsKey(kind) ? m_ids[kind].Where(p => p.Value == id).Select(p => p.Key).FirstOrDefault() : null;
        }

        public string GetString(int id)
        {
            string name = GetResourceEntryName(id, "String");
            if (name == null || !m_strings.ContainsKey(name))
            {
                throw new NotFoundException("String resource ID #0x" + id.ToString("x"));
            }
            return m_strings[name];
        }

        public Android.Graphics.Color GetColor(int id)
        {
            string name = GetResourceEntryName(id, "Color");
            if (name == null || !m_colors.ContainsKey(name))
            {
                throw new NotFoundException("Color resource ID #0x" + id.ToString("x"));
            }
            return new Android.Graphics.Color(m_colors[name]);
        }

        /// <summary>
        /// The name in colors.xml of a colour value, or null.
        /// </summary>
        public string GetColorName(Android.Graphics.Color color)
        {
            return m_colors.Where(p => p.Value == color.ToArgb()).Select(p => p.Key).FirstOrDefault();
        }

        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message) { }
        }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1
    }

    public class PackageInfo
    {
        public string PackageName;
        public string VersionName;
    }

    /// <summary>
    /// Package information from the app's manifest.
    /// </summary>
    public class PackageManager
    {
        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            Android.Content.Res.Resources r = Android.Content.Res.Resources.App;
            if (packageName != r.PackageName)
            {
                throw new System.ArgumentException("Package not found: " + packageName);
            }
            return new PackageInfo { PackageName = r.PackageName, VersionName = r.VersionName };
        }
    }
}

namespace Android.OS
{
    using System;
    using System.Collections.Generic;
    using System.Threading;

    /// <summary>
    /// Saved state: a map of keys to values.
    /// </summary>
    public class Bundle
    {
        private readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

        public void PutInt(string key, int value) { m_values[key] = value; }
        public void PutString(string key, string value) { m_values[key] = value; }

        public int GetInt(string key) { return GetInt(key, 0); }
        public int GetInt(string key, int defaultValue) { object v; return m_values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
        public string GetString(string key) { object v; return m_values.TryGetValue(key, out v) ? v as string : null; }
    }

    /// <summary>
    /// The UI thread's message loop: actions posted from any thread run on the thread that
    /// prepared it, in order.
    /// </summary>
    public static class Looper
    {
        private static readonly object s_lock = new object();
        private static Queue<Action> s_queue = new Queue<Action>();
        private static Thread s_mainThread;

        /// <summary>
        /// Makes the calling thread the UI thread and empties the queue.
        /// </summary>
        public static void PrepareMainLooper()
        {
            lock (s_lock)
            {
                s_mainThread = Thread.CurrentThread;
                s_queue = new Queue<Action>();
            }
        }

        public static bool IsMainThread
        {
            get { return Thread.CurrentThread == s_mainThread; }
        }

        public static void Post(Action action)
        {
            lock (s_lock)
            {
                s_queue.Enqueue(action);
                Monitor.PulseAll(s_lock);
            }
        }

        /// <summary>
        /// Runs what is queued, waiting up to timeoutMs for the first action; returns how many ran.
        /// </summary>
        public static int RunPending(int timeoutMs)
        {
            int count = 0;
            while (true)
            {
                Action next;
                lock (s_lock)
                {
                    if (s_queue.Count == 0 && (count > 0 || timeoutMs <= 0 || !Monitor.Wait(s_lock, timeoutMs)))
                    {
                        return count;
                    }
                    if (s_queue.Count == 0)
                    {
                        return count;
                    }
                    next = s_queue.Dequeue();
                }
                next();
                count++;
            }
        }
    }
}

namespace Android.Net
{
    /// <summary>
    /// The DHCP lease: addresses as ints with the first octet in the lowest byte.
    /// </summary>
    public class DhcpInfo
    {
        public int IpAddress;
        public int Netmask;
    }
}

namespace Android.Net.Wifi
{
    using System;
    using System.Net;

    /// <summary>
    /// The Wi-Fi lease comes from the settings REMOTE_WIFI_ADDRESS and REMOTE_WIFI_NETMASK, which
    /// point at this machine (default 127.0.0.1 and 255.0.0.0).
    /// </summary>
    public class WifiManager
    {
        public DhcpInfo DhcpInfo
        {
            get
            {
                return new DhcpInfo
                {
                    IpAddress = ToInt(Environment.GetEnvironmentVariable("REMOTE_WIFI_ADDRESS") ?? "127.0.0.1"),
                    Netmask = ToInt(Environment.GetEnvironmentVariable("REMOTE_WIFI_NETMASK") ?? "255.0.0.0")
                };
            }
        }

        private static int ToInt(string address)
        {
            return BitConverter.ToInt32(IPAddress.Parse(address).GetAddressBytes(), 0);
        }
    }
}

namespace Android.Runtime
{
    using System;

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property)]
    public class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) { Name = name; }
        public string Name { get; private set; }
    }

    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2
    }

    /// <summary>
    /// The R file's constructors call this; its ids are final here, so there is nothing to update.
    /// </summary>
    public static class ResourceIdManager
    {
        public static void UpdateIdValues() { }
    }
}

namespace Android.Util
{
    using System.Collections.Generic;

    /// <summary>
    /// The attributes of one layout element.
    /// </summary>
    public interface IAttributeSet
    {
        string GetAttributeValue(string ns, string name);
    }

    public class DisplayMetrics
    {
        public int WidthPixels;
        public int HeightPixels;
        public float Xdpi;
        public float Ydpi;
    }
}

namespace Android.Graphics
{
    /// <summary>
    /// An ARGB colour.
    /// </summary>
    public struct Color
    {
        private readonly int m_argb;

        public Color(int argb) { m_argb = argb; }

        public int ToArgb() { return m_argb; }
    }

    public class Rect
    {
        public int Left, Top, Right, Bottom;

        public Rect(int left, int top, int right, int bottom)
        {
            Left = left; Top = top; Right = right; Bottom = bottom;
        }

        public bool Contains(int x, int y)
        {
            return Left < Right && Top < Bottom && x >= Left && x < Right && y >= Top && y < Bottom;
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable
    {
        public Android.Graphics.Rect Bounds { get; set; }
    }
}

namespace Java.Lang
{
    /// <summary>
    /// Base of the framework's objects.
    /// </summary>
    public class Object : System.IDisposable
    {
        public Object() { }

        public Object(System.IntPtr handle, Android.Runtime.JniHandleOwnership transfer) { }

        public void Dispose() { }

        public static implicit operator Object(string value)
        {
            return new String(value);
        }
    }
}
