/*
 * Reports the processor architecture of the operating system through GetNativeSystemInfo, which
 * gives the native value even when a 32-bit process runs under WOW64. DCRegHelper uses the result
 * to choose between the plain registry key and the Wow6432Node one.
 */
using System;
using System.Runtime.InteropServices;

namespace DCAdmin
{
	public static class OSInfo
	{
        //
        // Operating System information
        //
        public enum Platform
        {
            X86,
            X64,
            Unknown
        }

        /// <summary>
        /// Sequential layout mirrors the native SYSTEM_INFO; the IntPtr and UIntPtr fields let the
        /// struct size follow the process bitness.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct SYSTEM_INFO
        {
            public UInt16 wProcessorArchitecture;
            public UInt16 wReserved;
            public UInt32 dwPageSize;
            public IntPtr lpMinimumApplicationAddress;
            public IntPtr lpMaximumApplicationAddress;
            public UIntPtr dwActiveProcessorMask;
            public UInt32 dwNumberOfProcessors;
            public UInt32 dwProcessorType;
            public UInt32 dwAllocationGranularity;
            public UInt16 wProcessorLevel;
            public UInt16 wProcessorRevision;
        }

        internal const UInt16 PROCESSOR_ARCHITECTURE_INTEL = 0;      // x86
        internal const UInt16 PROCESSOR_ARCHITECTURE_IA64 = 6;      // ia64
        internal const UInt16 PROCESSOR_ARCHITECTURE_AMD64 = 9;      // x64 (AMD or Intel)
        internal const UInt16 PROCESSOR_ARCHITECTURE_UNKNOWN = 0xFFFF; // Unknown architecture.

        [DllImport("kernel32.dll")]
        internal static extern void GetNativeSystemInfo(ref SYSTEM_INFO lpSystemInfo);

        /// <summary>
        /// Queries the system on every read. IA64 is reported as X64 along with AMD64, so callers
        /// treat both as 64-bit; any other value, including the unknown marker, gives Unknown.
        /// </summary>
        public static Platform OSPlatform
        {
            get
            {
                SYSTEM_INFO sysInfo = new SYSTEM_INFO();
                GetNativeSystemInfo(ref sysInfo);

                switch (sysInfo.wProcessorArchitecture)
                {
                    case PROCESSOR_ARCHITECTURE_INTEL:
                        return Platform.X86;

                    case PROCESSOR_ARCHITECTURE_AMD64:
                    case PROCESSOR_ARCHITECTURE_IA64:
                        return Platform.X64;
                    default:
                        return Platform.Unknown;
                }
            }
        }
	}
}
