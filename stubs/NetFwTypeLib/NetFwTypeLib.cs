/*
 * Stand-in for NetFwTypeLib, the COM type library of the Windows firewall (FirewallAPI.dll), and
 * for its objects HNetCfg.FwPolicy2 and HNetCfg.FWRule, which these machines lack. Only the
 * members DCAdmin's FWConfig uses are declared. FwPolicy2 keeps the rules and the enabled rule
 * groups in a text file, NETFW_RULES_FILE or <local application data>/NetFwStub/rules.txt, so a
 * later run sees what an earlier one added, as with the real firewall.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace NetFwTypeLib
{
    public enum NET_FW_PROFILE_TYPE2_
    {
        NET_FW_PROFILE2_PRIVATE = 2,
        NET_FW_PROFILE2_PUBLIC = 4
    }

    public enum NET_FW_IP_PROTOCOL_
    {
        NET_FW_IP_PROTOCOL_TCP = 6,
        NET_FW_IP_PROTOCOL_UDP = 17
    }

    public enum NET_FW_ACTION_
    {
        NET_FW_ACTION_ALLOW = 1
    }

    public interface INetFwRule
    {
        string Name { get; set; }
        string Description { get; set; }
        string ApplicationName { get; set; }
        int Protocol { get; set; }
        string LocalPorts { get; set; }
        string Grouping { get; set; }
        int Profiles { get; set; }
        NET_FW_ACTION_ Action { get; set; }
        bool Enabled { get; set; }
        string InterfaceTypes { get; set; }
    }

    public interface INetFwRules
    {
        /// <summary>Throws FileNotFoundException when no rule has this name.</summary>
        INetFwRule Item(string name);
        void Add(INetFwRule rule);
        void Remove(string name);
    }

    public interface INetFwPolicy2
    {
        int CurrentProfileTypes { get; }
        INetFwRules Rules { get; }
        bool IsRuleGroupEnabled(int profileTypesBitmask, string group);
        void EnableRuleGroup(int profileTypesBitmask, string group, bool enable);
    }

    /// <summary>Stands in for HNetCfg.FWRule: a rule not yet added to the policy.</summary>
    public class FWRule : INetFwRule
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string ApplicationName { get; set; }
        public int Protocol { get; set; }
        public string LocalPorts { get; set; }
        public string Grouping { get; set; }
        public int Profiles { get; set; }
        public NET_FW_ACTION_ Action { get; set; }
        public bool Enabled { get; set; }
        public string InterfaceTypes { get; set; }

        internal string ToLine()
        {
            return string.Join("\t", "rule", Name, Description, ApplicationName, Protocol.ToString(), LocalPorts, Grouping,
                Profiles.ToString(), ((int)Action).ToString(), Enabled.ToString(), InterfaceTypes);
        }

        internal static FWRule FromFields(string[] f)
        {
            return new FWRule
            {
                Name = f[1], Description = f[2], ApplicationName = f[3], Protocol = int.Parse(f[4]), LocalPorts = f[5],
                Grouping = f[6], Profiles = int.Parse(f[7]), Action = (NET_FW_ACTION_)int.Parse(f[8]),
                Enabled = bool.Parse(f[9]), InterfaceTypes = f[10]
            };
        }
    }

    /// <summary>
    /// Stands in for HNetCfg.FwPolicy2. Every call reads the state file and every change writes
    /// it back. A rule group's line holds the mask of the profiles it is enabled for.
    /// </summary>
    public class FwPolicy2 : INetFwPolicy2, INetFwRules
    {
        readonly List<FWRule> rules = new List<FWRule>();
        readonly Dictionary<string, int> groups = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        static string StateFile
        {
            get
            {
                string file = Environment.GetEnvironmentVariable("NETFW_RULES_FILE");
                if (string.IsNullOrEmpty(file))
                    file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "NetFwStub", "rules.txt");
                return file;
            }
        }

        void Load()
        {
            rules.Clear();
            groups.Clear();
            if (!File.Exists(StateFile))
                return;
            foreach (string line in File.ReadAllLines(StateFile))
            {
                string[] f = line.Split('\t');
                if (f[0] == "rule")
                    rules.Add(FWRule.FromFields(f));
                else if (f[0] == "group")
                    groups[f[2]] = int.Parse(f[1]);
            }
        }

        void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(StateFile)));
            List<string> lines = new List<string>();
            foreach (FWRule r in rules)
                lines.Add(r.ToLine());
            foreach (KeyValuePair<string, int> g in groups)
                lines.Add("group\t" + g.Value + "\t" + g.Key);
            File.WriteAllLines(StateFile, lines.ToArray());
        }

        /// <summary>Linux has no network location profiles; its networks count as public unless
        /// NETFW_PROFILE_TYPES gives the bit set (domain 1, private 2, public 4).</summary>
        public int CurrentProfileTypes
        {
            get
            {
                string types = Environment.GetEnvironmentVariable("NETFW_PROFILE_TYPES");
                return string.IsNullOrEmpty(types) ? (int)NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PUBLIC : int.Parse(types);
            }
        }

        public INetFwRules Rules
        {
            get { return this; }
        }

        public INetFwRule Item(string name)
        {
            Load();
            FWRule rule = rules.Find(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));
            if (rule == null)
                throw new FileNotFoundException("No firewall rule named " + name);
            return rule;
        }

        public void Add(INetFwRule rule)
        {
            Load();
            rules.Add((FWRule)rule);
            Save();
        }

        /// <summary>Removes every rule of that name; an absent name is no error.</summary>
        public void Remove(string name)
        {
            Load();
            rules.RemoveAll(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));
            Save();
        }

        public bool IsRuleGroupEnabled(int profileTypesBitmask, string group)
        {
            Load();
            int mask;
            return groups.TryGetValue(group, out mask) && (mask & profileTypesBitmask) == profileTypesBitmask;
        }

        public void EnableRuleGroup(int profileTypesBitmask, string group, bool enable)
        {
            Load();
            int mask;
            groups.TryGetValue(group, out mask);
            groups[group] = enable ? mask | profileTypesBitmask : mask & ~profileTypesBitmask;
            Save();
        }
    }
}
