/*
 * Stand-in for the WMI client library (System.Management), which Mono does not implement and
 * these machines lack the service for. It is an assembly of the same name without a strong name;
 * DCAdmin references it and ships it beside the exe, so Mono loads it in place of the framework's.
 * Only the members DCAdmin calls are declared. Of the WMI classes only Win32_Share has instances
 * and methods (Create, Delete); they are kept, one share a line (name, path, description, type,
 * access as trustee:mask), in WMI_SHARES_FILE or <local application data>/WmiStub/Win32_Share.txt.
 * Other classes (Win32_Trustee, Win32_Ace, Win32_SecurityDescriptor) are plain property bags.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace System.Management
{
    public class ObjectGetOptions
    {
    }

    public class InvokeMethodOptions
    {
    }

    public class ManagementPath
    {
        public ManagementPath(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }
    }

    public class PropertyData
    {
        public object Value { get; set; }
    }

    public class PropertyDataCollection
    {
        readonly Dictionary<string, PropertyData> items = new Dictionary<string, PropertyData>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// A name not yet set is added on first access and reads as null in this stub, unlike
        /// System.Management, which throws ManagementException for a property the object does not
        /// have.
        /// </summary>
        public PropertyData this[string propertyName]
        {
            get
            {
                PropertyData data;
                if (!items.TryGetValue(propertyName, out data))
                    items[propertyName] = data = new PropertyData();
                return data;
            }
        }
    }

    public class ManagementBaseObject
    {
        readonly PropertyDataCollection properties = new PropertyDataCollection();

        public PropertyDataCollection Properties
        {
            get { return properties; }
        }

        public object this[string propertyName]
        {
            get { return properties[propertyName].Value; }
            set { properties[propertyName].Value = value; }
        }
    }

    public class ManagementObject : ManagementBaseObject
    {
        /// <summary>Class name, and for an instance path the value of its Name key.</summary>
        protected string className;
        string keyName;

        protected ManagementObject()
        {
        }

        /// <summary>Takes an object path such as \\.\root\cimv2:Win32_Share.Name='x'.</summary>
        public ManagementObject(string path)
        {
            string rest = path.Substring(path.IndexOf(':') + 1);
            int dot = rest.IndexOf('.');
            className = dot < 0 ? rest : rest.Substring(0, dot);
            int start = rest.IndexOf("Name='", StringComparison.OrdinalIgnoreCase);
            if (start >= 0 && rest.EndsWith("'"))
                keyName = rest.Substring(start + 6, rest.Length - start - 7).Replace("\\'", "'").Replace("\\\\", "\\");
        }

        /// <summary>Runs Win32_Share.Create on a class or Delete on an instance; the result holds ReturnValue.</summary>
        public ManagementBaseObject InvokeMethod(string methodName, ManagementBaseObject inParameters, InvokeMethodOptions options)
        {
            // Options are ignored, and only Win32_Share's Create and Delete run here; any other
            // method throws NotSupportedException, where System.Management would invoke it through
            // WMI.
            if (!string.Equals(className, "Win32_Share", StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException("No WMI method " + className + "." + methodName);
            ManagementBaseObject result = new ManagementBaseObject();
            if (keyName == null && string.Equals(methodName, "Create", StringComparison.OrdinalIgnoreCase))
                result["ReturnValue"] = ShareStore.Create(inParameters);
            else if (keyName != null && string.Equals(methodName, "Delete", StringComparison.OrdinalIgnoreCase))
                result["ReturnValue"] = ShareStore.Delete(keyName);
            else
                throw new NotSupportedException("No WMI method " + className + "." + methodName);
            return result;
        }
    }

    public class ManagementClass : ManagementObject
    {
        public ManagementClass(string path)
        {
            className = path;
        }

        public ManagementClass(ManagementPath path, ObjectGetOptions options)
            : this(path.Path)
        {
        }

        /// <summary>
        /// Gives an empty bag for any method name, unlike System.Management, which returns the
        /// method's declared in-parameters and throws for a method the class lacks.
        /// </summary>
        public ManagementBaseObject GetMethodParameters(string methodName)
        {
            return new ManagementBaseObject();
        }

        /// <summary>
        /// Only Win32_Share has instances in this stub; any other class gives an empty collection,
        /// where WMI would enumerate its instances.
        /// </summary>
        public ManagementObjectCollection GetInstances()
        {
            List<ManagementObject> list = new List<ManagementObject>();
            if (string.Equals(className, "Win32_Share", StringComparison.OrdinalIgnoreCase))
            {
                foreach (string[] f in ShareStore.Read())
                {
                    ManagementObject share = new ManagementObject("Win32_Share.Name='" + f[0].Replace("\\", "\\\\").Replace("'", "\\'") + "'");
                    share["Name"] = f[0];
                    share["Path"] = f[1];
                    share["Description"] = f[2];
                    share["Type"] = uint.Parse(f[3]);
                    list.Add(share);
                }
            }
            return new ManagementObjectCollection(list);
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        readonly List<ManagementObject> items;

        internal ManagementObjectCollection(List<ManagementObject> items)
        {
            this.items = items;
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    /// <summary>The Win32_Share instances, with Win32_Share's return codes.</summary>
    static class ShareStore
    {
        const uint Success = 0, DuplicateShare = 22, UnknownDirectory = 24, NetNameNotFound = 25;

        static string StateFile
        {
            get
            {
                string file = Environment.GetEnvironmentVariable("WMI_SHARES_FILE");
                if (string.IsNullOrEmpty(file))
                    file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "WmiStub", "Win32_Share.txt");
                return file;
            }
        }

        internal static List<string[]> Read()
        {
            List<string[]> shares = new List<string[]>();
            if (File.Exists(StateFile))
                foreach (string line in File.ReadAllLines(StateFile))
                    shares.Add(line.Split('\t'));
            return shares;
        }

        static void Write(List<string[]> shares)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(StateFile)));
            File.WriteAllLines(StateFile, shares.ConvertAll(f => string.Join("\t", f)).ToArray());
        }

        internal static uint Create(ManagementBaseObject p)
        {
            List<string[]> shares = Read();
            string name = (string)p["Name"], path = (string)p["Path"];
            if (shares.Exists(f => string.Equals(f[0], name, StringComparison.OrdinalIgnoreCase)))
                return DuplicateShare;
            if (!Directory.Exists(path))
                return UnknownDirectory;
            List<string> access = new List<string>();
            ManagementBaseObject sd = p["Access"] as ManagementBaseObject;
            if (sd != null && sd["DACL"] is object[])
                foreach (ManagementBaseObject ace in (object[])sd["DACL"])
                    access.Add(((ManagementBaseObject)ace["Trustee"])["Name"] + ":" + ace["AccessMask"]);
            shares.Add(new string[] { name, path, (string)p["Description"] ?? "", Convert.ToUInt32(p["Type"]).ToString(), string.Join(",", access) });
            Write(shares);
            return Success;
        }

        internal static uint Delete(string name)
        {
            List<string[]> shares = Read();
            if (shares.RemoveAll(f => string.Equals(f[0], name, StringComparison.OrdinalIgnoreCase)) == 0)
                return NetNameNotFound;
            Write(shares);
            return Success;
        }
    }
}
