/*
 * Shares one zero-terminated UTF-16 string between processes through a named block of memory
 * backed by the paging file. The constructor opens the block if it exists or creates it, maps a
 * view of it, and opens or creates a named mutex. The view and handles it sets are used by every
 * later call. WriteToShareMemory stores the string while holding the mutex, ReadFromShareMemory
 * reads it back, ClearShareMemory zeroes the block, and CloseShareMemoryFile releases the view and
 * handles.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace WiFiDirectApplication
{    
    class CShareMemoryManager
    {
        private const int ERROR_ALREADY_EXISTS = 183;
        
        private const int FILE_MAP_COPY = 0x0001;
        private const int FILE_MAP_WRITE = 0x0002;
        private const int FILE_MAP_READ = 0x0004;
        /// <summary>
        /// The write and read bits combined, 0x2 | 0x4.
        /// </summary>
        private const int FILE_MAP_ALL_ACCESS = 0x0006;

        private const int PAGE_READONLY = 0x02;
        private const int PAGE_READWRITE = 0x04;

        /// <summary>
        /// Passed as the file handle to CreateFileMapping, -1 makes the mapping live in the paging
        /// file rather than in a disk file.
        /// </summary>
        private const int INVALID_HANDLE_VALUE = (-1);

        private const string MUTEX_NAME = "F29EF060-7F19-477D-BA00-525A271F0764";

        private const uint WAIT_OBJECT_0 = 0x00000000;
        private const ulong INFINITE = 0xffffffff;//in winbase.h
        private const uint MUTEX_ALL_ACCESS = 0x1F0001;

        private const int ERROR_FILE_NOT_FOUND = 2;
        private const int ERROR_INVALID_HANDLE = 6;

        /// <summary>
        /// Holds the mapping handle from OpenFileMapping or CreateFileMapping. The view's address
        /// is in m_pMappedView.
        /// </summary>
        private IntPtr m_pSharedMemoryFile = IntPtr.Zero;
        private IntPtr m_pMappedView = IntPtr.Zero;
        /// <summary>
        /// Set only once both the mapping and its view exist. Reads and CloseShareMemoryFile do
        /// nothing without it.
        /// </summary>
        private bool m_bInitShareMem = false;        
        /// <summary>
        /// The byte size given to the constructor. Reads copy, and clears zero, exactly this many
        /// bytes.
        /// </summary>
        private int m_iMemSize;
        /// <summary>
        /// Stays zero if the mutex could neither be opened nor created. Waiting on a zero handle
        /// never returns WAIT_OBJECT_0, so every write is then skipped.
        /// </summary>
        private IntPtr m_hMutex = IntPtr.Zero;

        #region Declare functions

        [DllImport("Kernel32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr CreateFileMapping(IntPtr hFile, IntPtr lpAttributes, Int32 flProtect, Int32 dwMaxSizeHi, Int32 dwMaxSizeLow, string lpName);

        [DllImport("Kernel32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr OpenFileMapping(int dwDesiredAccess, [MarshalAs(UnmanagedType.Bool)] bool bInheritHandle, string lpName);

        [DllImport("Kernel32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr MapViewOfFile(IntPtr hFileMapping, uint dwDesiredAccess, uint dwFileOffsetHigh, uint dwFileOffsetLow, UIntPtr dwNumberOfBytesToMap);

        [DllImport("kernel32.dll", EntryPoint = "CopyMemory")]
        private static extern void CopyMemory(IntPtr Destination, Byte[] Source, Int32 Length); 

        [DllImport("Kernel32.dll", CharSet = CharSet.Auto)]
        private static extern bool UnmapViewOfFile(IntPtr pvBaseAddress);

        [DllImport("Kernel32.dll", CharSet = CharSet.Auto)]
        private static extern bool CloseHandle(IntPtr handle);

        [DllImport("kernel32", EntryPoint = "GetLastError")]
        private static extern int GetLastError();
        
        #endregion

        #region Mutex
        [DllImport("Kernel32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr CreateMutex(IntPtr lpAttributes, [MarshalAs(UnmanagedType.Bool)] bool bInitialOwner, string lpName);
        [DllImport("Kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern IntPtr OpenMutex(uint dwDesiredAccess, [MarshalAs(UnmanagedType.Bool)] bool bInheritHandle, string lpName);
        [DllImport("Kernel32.dll", CharSet = CharSet.Auto)]
        public static extern uint WaitForSingleObject(IntPtr hHandle, uint dwMilliseconds);
        [DllImport("Kernel32.dll", CharSet = CharSet.Auto)]
        public static extern bool ReleaseMutex(IntPtr hMutex);
        #endregion

        public CShareMemoryManager(string strShareMemName, int lngSize)
        {
            CreateShareMem(strShareMemName, lngSize);

            // Opening first means all processes using this name share one kernel mutex rather than
            // each making its own.
            m_hMutex = OpenMutex(MUTEX_ALL_ACCESS, false, MUTEX_NAME);
            if (IntPtr.Zero == m_hMutex)
            {
                // Only a does-not-exist error leads to creating the mutex, and SetLastError on
                // OpenMutex is what makes that error readable here. The mutex is created unowned,
                // so the first wait can take it.
                if (ERROR_FILE_NOT_FOUND == Marshal.GetLastWin32Error())
                {
                    m_hMutex = CreateMutex(IntPtr.Zero, false, MUTEX_NAME);//create global mutex, for writing to share memory when using app_browerservice.exe
                }
            }
        }

        /// <summary>
        /// CreateShareMem open or create the named shared memory block and map it
        /// </summary>
        /// <param name="strShareMemName">name of the shared memory block</param>
        /// <param name="lngSize">size of the shared memory block</param>
        /// <returns>true if the block is mapped</returns>
        private bool CreateShareMem(string strShareMemName, int lngSize)
        {
            // Opening first lets a later process attach to a block that an earlier one created
            // under the same name.
            m_pSharedMemoryFile = OpenFileMapping(FILE_MAP_ALL_ACCESS, false, strShareMemName);
            if (m_pSharedMemoryFile == IntPtr.Zero)
            {
                // The size is passed as the low 32 bits with the high part 0, so lngSize alone
                // sets it.
                m_pSharedMemoryFile = CreateFileMapping(new IntPtr(INVALID_HANDLE_VALUE), IntPtr.Zero, PAGE_READWRITE, 0, lngSize, strShareMemName);
            }
            if (m_pSharedMemoryFile != IntPtr.Zero)
            {
                m_pMappedView = MapViewOfFile(m_pSharedMemoryFile, FILE_MAP_WRITE, 0, 0,(UIntPtr)(uint)lngSize);//read and write to share memory
                m_iMemSize = lngSize;

                // When the view cannot be mapped, the mapping handle is closed and m_bInitShareMem
                // stays false.
                if (m_pMappedView == IntPtr.Zero)
                {
                    CloseHandle(m_pSharedMemoryFile);
                }				
				else
				{
					m_bInitShareMem = true;
				}
            }
			
			return m_bInitShareMem;
        }
        
        /// <summary>
        /// Returns false and does nothing unless the block was fully set up. Otherwise it returns
        /// UnmapViewOfFile's result and also closes the mutex handle, so no write should follow.
        /// </summary>
        public bool CloseShareMemoryFile()
        {
            bool bRet = false;
            if (m_bInitShareMem == true)
            {
                bRet = UnmapViewOfFile(m_pMappedView);
                CloseHandle(m_pSharedMemoryFile);

                CloseHandle(m_hMutex);
            }
            return bRet;
        }
       
        public void WriteToShareMemory(string strDeviceName )
        {
            UInt32 dwWaitResult;
            // Waits at most 1000 ms for the mutex. On timeout, abandonment or failure the string
            // is not written, and the caller is not told.
            dwWaitResult = WaitForSingleObject(m_hMutex, 1000);
            if (WAIT_OBJECT_0 == dwWaitResult)
            {
                // UTF-16 takes two bytes per character plus two for the added terminator, so a
                // 10-character string becomes 22 bytes. The caller must keep that within the
                // block's size.
                Byte[] buffer = (new UnicodeEncoding()).GetBytes(strDeviceName + "\0");//将字符串进行UCS编码分解为字节array
                Marshal.Copy(buffer, 0, m_pMappedView, buffer.Length);
                // The mutex is released only on the path that acquired it.
                ReleaseMutex(m_hMutex);
            }                       
        }

        /// <summary>
        /// Zeroes all m_iMemSize bytes without taking the mutex, so the next ReadFromShareMemory
        /// returns an empty string.
        /// </summary>
        public void ClearShareMemory()
        {
            Byte[] ret = new Byte[m_iMemSize];
            Marshal.Copy(ret, 0, m_pMappedView, m_iMemSize);
        }

        public bool OpenMemory()
        {
            bool bRet = false;
            // Opens a mapping under its own fixed name, independent of the constructor's name, and
            // stores the handle in the same field. No view is mapped, so reads still go through
            // the view the constructor made.
            m_pSharedMemoryFile = OpenFileMapping(FILE_MAP_ALL_ACCESS, false, "SHAREDMEM");

            if (IntPtr.Zero != m_pSharedMemoryFile)
            {
                bRet = true;
            }

            return bRet;
        }

        /// <summary>
        /// Copies the whole block, decodes it as UTF-16, and keeps the text before the first zero
        /// character. If the block was never set up, it returns an empty string.
        /// </summary>
        public string ReadFromShareMemory()
        {
            string strRet = "";
            byte[] ret = new byte[m_iMemSize];

            if (m_bInitShareMem == true && m_pMappedView != IntPtr.Zero)
            {
                Marshal.Copy(m_pMappedView, ret, 0, m_iMemSize);
                strRet = new UnicodeEncoding().GetString(ret);
                int iEndPos = strRet.IndexOf("\0", 0);
                strRet = strRet.Substring(0, iEndPos);
            }            
            return strRet;
        }
    }
}
