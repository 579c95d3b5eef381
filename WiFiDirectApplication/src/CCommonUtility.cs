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

            int iCounter = 13;
            if(strProcessorID != null && strProcessorID.Length > 0)
            {
                if ( strProcessorID.Length % 2 != 0)
                {
                    strProcessorID = strProcessorID.Remove(0, 1);
                }

                iCounter = 0;
                for (int i = 0; i < strProcessorID.Length / 2; i++)
                {
                    string strTempString = strProcessorID.Substring(i * 2, 2);
                    iCounter += Int32.Parse(strTempString, System.Globalization.NumberStyles.HexNumber);
                }
            }

            iCounter %= 256;
            string strSubNet = "192.168." + iCounter + ".1";
            return IPAddress.Parse(strSubNet);
        }

        private static string GetProcessorID()
        {
            string strID = "";

            string strQuery = "SELECT ProcessorId FROM Win32_Processor";
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(strQuery))
            using (ManagementObjectCollection outData = searcher.Get())
            {
                foreach( ManagementObject vBObject in outData)
                {
                    using (vBObject)
                    {
                        strID = (string)vBObject["ProcessorId"];
                    }
                }
            }

            return strID;
        }



    }
}
