/*
 * Small shell and PIN helpers used by the device menus and the connect wizard.
 */
using System;
using System.Diagnostics;
using Pritebex.Trace;

namespace Pritebex.P2PUIMain.Utils
{
    public static class CommonUtility
    {
        /// <summary>Starts a program or document through the shell; failures are logged.</summary>
        public static void RunShellExecuteCommand(string file, string args)
        {
            try
            {
                Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = true });
            }
            catch (Exception e)
            {
                AthTrace.Error("Failed to start " + file, e);
            }
        }

        /// <summary>True when the 8-digit PIN ends in the WPS checksum digit of its first seven.</summary>
        public static bool ValidatePin(string pin)
        {
            uint value;
            if (pin == null || pin.Length != 8 || !uint.TryParse(pin, out value))
                return false;
            uint accum = 0;
            for (int i = 0; i < 8; i++, value /= 10)
                accum += (value % 10) * ((i % 2 == 0) ? 1u : 3u);
            return accum % 10 == 0;
        }
    }

    public static class AdminUtility
    {
        public static bool IsAdmin()
        {
            System.Security.Principal.WindowsPrincipal principal = new System.Security.Principal.WindowsPrincipal(System.Security.Principal.WindowsIdentity.GetCurrent());
            return principal.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);
        }

        /// <summary>Starts DCAdmin.exe from the program's folder, elevated, with the given arguments.</summary>
        public static Process LaunchDcAdmin(string args)
        {
            try
            {
                ProcessStartInfo info = new ProcessStartInfo(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DCAdmin.exe"), args);
                info.UseShellExecute = true;
                info.Verb = "runas";
                return Process.Start(info);
            }
            catch (Exception e)
            {
                AthTrace.Error(LogCategory.Repairable, AthErr.UIExcLaunchDcAdmin, "Failed to launch DCAdmin", e);
                return null;
            }
        }
    }
}
