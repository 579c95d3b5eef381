/*
 * Creates and removes inbound allow rules in Windows Firewall through the HNetCfg COM policy
 * object, and switches a built-in rule group on or off. The constructor reads the active profile
 * mask once, and every rule add and group call reuses that mask, so one instance fixes which
 * profiles are touched. HttpFWRule and DhcpDnsFWRule look a rule up by name first and add it only
 * when it is absent (or, for HTTP, when its port differs), so repeated calls don't stack duplicate
 * rules. The install path from DCRegHelper supplies each rule's program path.
 */
using System;
using System.Collections.Generic;
using DCAdmin;
using System.Security.Principal;
using System.IO;

// Use Firewall COM API

namespace DCFWHelper
{
    public class FWConfig
    {
        #region Parameters

        /// <summary>
        /// Shared policy object created in the constructor; every method checks it for null and
        /// then does nothing or returns false.
        /// </summary>
        NetFwTypeLib.INetFwPolicy2 fwPolicy2 = null;
        //Pritebex firewall rule stuff

        int CurrentProfilesBitMask = 0;
        Type tNetFwPolicy2 = typeof(NetFwTypeLib.FwPolicy2); // stand-in of HNetCfg.FwPolicy2

        Type typeFWRule = typeof(NetFwTypeLib.FWRule); // stand-in of HNetCfg.FWRule
       
        /// <summary>
        /// Group name stamped on every rule AddRule creates.
        /// </summary>
        string ruleGrouping = "Pritebex Firewall Rule Group";
        // name of http rule
        string httpRuleStr = "DC_HTTP_RULE";
        // description of http rule
        string httpRuleDescStr = "Allow incoming network traffic to Pritebex HTTP Server";

        /// <summary>
        /// Appended directly to the install path, so it must keep its leading backslash; the same
        /// holds for dhcpApplnName.
        /// </summary>
        string mainApplnName = "\\P2PUIMain.exe";

        // name of udp rule
        string dhcpDnsRuleStr = "DC_DHCP / DNS_RULE";
        // description of udp rule
        string dhcpDnsDescStr = "Allow incoming network traffic to Pritebex DHCP/DNS Service";
        
        string dhcpApplnName = "\\DCDhcpService.exe";

        readonly string firewallDll = @"\firewallapi.dll";
        readonly string firewallDllStringId = @",-23000";
        
        #endregion
        /* Constructor: 
            * call the COM firewall interface to read the bitmask of the current profiles so the bitmask can be used while adding rules
        */
        public FWConfig()
        {
            fwPolicy2 = (NetFwTypeLib.INetFwPolicy2)Activator.CreateInstance(tNetFwPolicy2);

            // The value is a bit set of profile flags: domain 1, private 2, public 4.
            CurrentProfilesBitMask = fwPolicy2.CurrentProfileTypes;
            // Windows VISTA - by default(@OS install) current profile returns 2 or 4, which is not acceptable while creating firewall rules,
            //so reset CurrentProfilesBitMask to Private(2) & Public(4) profiles
            if ((CurrentProfilesBitMask & (((int)NetFwTypeLib.NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PUBLIC)
                | ((int)NetFwTypeLib.NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PRIVATE))) != 0)
            {
                if( CurrentProfilesBitMask != 6)
                    CurrentProfilesBitMask = 6;
            }
        }
        #region FirewallRule
        /// <summary>
        /// Ensures one TCP rule named httpRuleStr for the main application on httpPort. Ports
        /// outside 1..65535 are ignored without error. An existing rule is kept when its port
        /// already equals httpPort and is otherwise removed and recreated; for example, a rule on
        /// 80 called with 8080 is replaced by one on 8080.
        /// </summary>
        public void HttpFWRule(int httpPort)
        {
            #region CheckPort
            if (httpPort <= 0 || httpPort > 65535)
            {
                return;
            }
            #endregion
            if (CheckIfRuleExists(httpRuleStr))
            {
                if (!IsHttpPortChanged(httpPort))
                    return;
                else
                {
                    RemoveRule(httpRuleStr);
                }
            }

            string applicationPath = DCRegHelper.GetInstallPath() + mainApplnName;

            AddRule(httpRuleStr, httpRuleDescStr, applicationPath, (int)NetFwTypeLib.NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP, httpPort.ToString());
        }

        /// <summary>
        /// Adds the UDP rule for ports 53 and 67 only when no rule of that name exists; an existing
        /// rule is never updated.
        /// </summary>
        public void DhcpDnsFWRule()
        {
            if (!CheckIfRuleExists(dhcpDnsRuleStr))
            {
                string applicationPath = DCRegHelper.GetInstallPath() + dhcpApplnName;

                AddRule(dhcpDnsRuleStr, dhcpDnsDescStr, applicationPath, (int)NetFwTypeLib.NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP, "53,67");
            }
        }
        
        /// <summary>
        /// Rules.Item throws when the name is absent, so any exception, like a null policy, reads
        /// as no such rule.
        /// </summary>
        bool CheckIfRuleExists(string lookUpString)
        {
            if (fwPolicy2 != null)
            {
                try
                {
                    NetFwTypeLib.INetFwRule firewallRule = fwPolicy2.Rules.Item(lookUpString);
                    if (firewallRule.Name.Equals(lookUpString))
                        return true;
                }
                catch
                {
                }
            }
            return false;
        }

        /// <summary>
        /// Returns false only when the existing HTTP rule's LocalPorts parses to newHttpPort. A
        /// missing rule surfaces as FileNotFoundException and counts as changed, and a null policy
        /// also returns true.
        /// </summary>
        public bool IsHttpPortChanged(int newHttpPort)
        {
            if (fwPolicy2 != null)
            {
                NetFwTypeLib.INetFwRule httpRule = null;
                try
                {
                    httpRule = fwPolicy2.Rules.Item(httpRuleStr);
                }
                catch(FileNotFoundException)
                {
                    //firewall rule not found, fail silently
                    return true;
                }
                string portStr = httpRule.LocalPorts;

                // Expects LocalPorts to hold a single number, as HttpFWRule writes it.
                int oldHttpPort = Int32.Parse(portStr);

                if (oldHttpPort.Equals(newHttpPort))
                    return false;
            }
            return true;
        }

        // funcition helps in adding FW rule
        void AddRule(string ruleName, string ruleDesc, string applnName, int protocol, string localPorts)
        {
            NetFwTypeLib.INetFwRule fwRule = null;

            fwRule = (NetFwTypeLib.INetFwRule)Activator.CreateInstance(typeFWRule);

            if (fwRule != null)
            {
                fwRule.Name = ruleName;
                fwRule.Description = ruleDesc;
                fwRule.ApplicationName = applnName;
                
                fwRule.Protocol = protocol;
                fwRule.LocalPorts = localPorts;
                fwRule.Grouping = ruleGrouping;
                
                //apply rule to current profiles
                fwRule.Profiles = CurrentProfilesBitMask;

                fwRule.Action = NetFwTypeLib.NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
                fwRule.Enabled = true;

                fwRule.InterfaceTypes = "Wireless";

                if (fwPolicy2 != null)
                {
                    try
                    {
                        fwPolicy2.Rules.Add(fwRule);
                    }
                    catch
                    {
                        throw new ApplicationException("Admin privileges are required to perform this operation");
                    }
                }
            }
        }

        // function that removes a FW rule
        void RemoveRule(string ruleName)
        {
            try
            {
                if (fwPolicy2 != null)
                {
                    fwPolicy2.Rules.Remove(ruleName);
                }
            }
            catch
            {
            }
        }

        //function that removes all rules added by diag
        public void RemoveAllRules()
        {
            RemoveRule(httpRuleStr);
            RemoveRule(dhcpDnsRuleStr);
        }
        #endregion

        #region file and printing sharing firewall exception profile
        /// <summary>
        /// Reports whether the rule group is enabled for the stored profile mask; any COM error or
        /// a null policy gives false.
        /// </summary>
        public bool IsFileAndPrinterSharingEnabled()
        {
            try
            {
                if (fwPolicy2 != null)
                {
                    string ruleGroup = System.Environment.GetFolderPath(Environment.SpecialFolder.System);
                    ruleGroup = "@" + ruleGroup + firewallDll + firewallDllStringId;
                    return fwPolicy2.IsRuleGroupEnabled(CurrentProfilesBitMask, ruleGroup);
                }
            }
            catch
            {
                return false;
            }
            return false;
        }

        /// <summary>
        /// Turns the same rule group on or off for the stored profiles; returns true when the call
        /// went through, and false on error or with no policy.
        /// </summary>
        public bool EnableFilePrinterSharing(bool enable)
        {
            try
            {
                if (fwPolicy2 != null)
                {
                    string ruleGroup = System.Environment.GetFolderPath(Environment.SpecialFolder.System);
                    ruleGroup = "@"+ruleGroup + firewallDll+firewallDllStringId;
                    fwPolicy2.EnableRuleGroup(CurrentProfilesBitMask, ruleGroup, enable);
                    return true;
                }
            }
            catch
            {
                return false;
            }
            return false;
        }
        #endregion
     }
}
