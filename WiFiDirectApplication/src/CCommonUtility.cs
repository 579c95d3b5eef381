/*
 * Derives an address of the form 192.168.N.1 from the processor ID read through WMI, so the same
 * machine gets the same N each run. N is the sum of the ID's hex byte values modulo 256.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Management;

namespace WiFiDirectApplication
{
    class CCommonUtility
    {
        public static IPAddress GenSubNetFromProcessorID()
        {
            string strProcessorID = "";
            strProcessorID = GetProcessorID();

            int iSubnetOctet = 13;
            if(strProcessorID != null && strProcessorID.Length > 0)
            {
                // An odd length drops the first character so the rest splits into whole pairs. For
                // example, F0A0B becomes 0A0B, which sums to 21.
                if ( strProcessorID.Length % 2 != 0)
                {
                    strProcessorID = strProcessorID.Remove(0, 1);
                }

                iSubnetOctet = 0;
                for (int i = 0; i < strProcessorID.Length / 2; i++)
                {
                    string strHexPair = strProcessorID.Substring(i * 2, 2);
                    // A character that is not hex makes Int32.Parse throw FormatException, which
                    // is not caught here.
                    iSubnetOctet += Int32.Parse(strHexPair, System.Globalization.NumberStyles.HexNumber);
                }
            }

            // For ID 0A0B0C the sum is 10+11+12=33, giving 192.168.33.1. With no ID the 13 is
            // kept, giving 192.168.13.1.
            iSubnetOctet %= 256;
            string strSubNet = "192.168." + iSubnetOctet + ".1";
            return IPAddress.Parse(strSubNet);
        }

        /// <summary>
        /// Returns the ID of the last processor the query yields, or an empty string when it yields
        /// none. Each ManagementObject is disposed after its ProcessorId is read.
        /// </summary>
        private static string GetProcessorID()
        {
            string strID = "";

            string strQuery = "SELECT ProcessorId FROM Win32_Processor";
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(strQuery))
            using (ManagementObjectCollection outData = searcher.Get())
            {
                foreach( ManagementObject processor in outData)
                {
                    using (processor)
                    {
                        strID = (string)processor["ProcessorId"];
                    }
                }
            }

            return strID;
        }



    }
}
