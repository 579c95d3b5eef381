using System;
using System.Diagnostics;
using System.IO;
using Pritebex.P2PUIMain.Utils;
using Pritebex.P2PUIMain.UILib;
using Pritebex.Trace;

namespace Pritebex.P2PUIMain
{
    /// <summary>
    /// Content provide for About box
    /// </summary>
    public class AboutWindowContent
    {
        public static string ADCVersion
        {
            get
            {
                string version = "3.0.0";
                try
                {
                    version = GetBinVersion("P2PUIMain.exe");
                }
                catch (Exception ex)
                {
                    AthTrace.Error(LogCategory.None, AthErr.UIExcGetUIVersion,
                        "Exception on geting Version", ex);
                }
                AthTrace.Debug("About box: ADC Version = " + version);
                return version;
            }
        }

        public static string AppVersion
        {
            get
            {
                string version = StrRes.strDcwlanVerNA;
                try
                {
                    version = GetBinVersion("DCWlan.dll");
                }
                catch (Exception ex)
                {
                    AthTrace.Error(LogCategory.None, AthErr.UIExcGetDCWlanVersion,
                         "Exception on wlanDllVerException", ex);
                }
                AthTrace.Debug("About box: DCWlan Version = " + version);
                return version;
            }
        }

        public static string DriverVersion
        {
            get
            {
                string version = StrRes.strDriverVerNA;
                try
                {
                    string driver;
                    // The driver file name depends on whether the OS is 64-bit: athrx.sys when
                    // it is true and athr.sys otherwise, both under the system drivers folder.
                    if (DCAdmin.OSInfo.OSPlatform == DCAdmin.OSInfo.Platform.X64)
                        driver = Environment.SystemDirectory + @"\drivers\athrx.sys";
                    else
                        driver = Environment.SystemDirectory + @"\drivers\athr.sys";

                    // GetVersionInfo throws for a missing file. ProductVersion is null when the
                    // file has no version resource, and ToString then throws. Both cases land in
                    // the catch and keep strDriverVerNA.
                    FileVersionInfo info = FileVersionInfo.GetVersionInfo(driver);
                    version = info.ProductVersion.ToString();

                }
                catch (Exception ex)
                {
                    AthTrace.Error(LogCategory.None, AthErr.UIExcGetDriverVersion,
                            "Exception on getting driver Version", ex);
                }
                AthTrace.Debug("About box: Driver Version = " + version);
                return version;
            }
        }

        public static string PlugInVersion
        {
            get
            {
                try
                {
                    return DCTrayWindow.Instance.PluginVersion;
                }
                catch
                {
                    return "0.0.0.0";
                }
            }
        }

        public static string SupplicantVersion
        {
            get
            {
                string version = StrRes.strSupplicantVerNA;
                try
                {
                    version = GetBinVersion("DCWpaSupplicant.exe");
                }
                catch (Exception ex)
                {
                    // Unlike the other versions, this failure is logged at debug level only, and
                    // strSupplicantVerNA is kept.
                    AthTrace.Debug("Exception on query Supplicant version:" + ex.Message);
                }
                AthTrace.Debug("About box: Supplicant Version = " + version);
                return version;
            }
        }

        private static String GetBinVersion(String binLastName)
        {
            String install = DCAdmin.DCRegHelper.GetInstallPath();
            // Directory.Exists is also false for a null or empty path, so those cases fall back to
            // the working directory as well.
            if (!Directory.Exists(install))
            {
                install = Environment.CurrentDirectory;
            }

            try
            {
                // A plain backslash join: folder Tools and DCWlan.dll give Tools\DCWlan.dll, and a
                // folder already ending in a backslash gets a doubled one.
                install = install + @"\" + binLastName;
                FileVersionInfo info = FileVersionInfo.GetVersionInfo(install);
                // This is null for a file without a version resource, and that null is returned as
                // is.
                return info.ProductVersion;
            }
            catch (Exception ex)
            {
                AthTrace.Debug("exception on getting binary version" + ex.Message);
                AthTrace.Debug("file name:" + install);
            }
            return "0.0.0.0";
        }

    }
}
