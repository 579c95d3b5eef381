using System;
using System.Diagnostics;
using System.Windows;
using System.Collections.Generic;
using Pritebex.Trace;
using Pritebex.DCWlan;

namespace Pritebex.P2PUIMain.DCSettings
{
    /// <summary>
    /// Keeps at most one FolderSyncApp process and a queue of devices waiting for an automatic sync
    /// check; queue and process field are guarded by _myLocker.
    /// </summary>
    public class FileSyncGlobalManager
    {
        List<DCDevice> _pendingSyncCheckingList = new List<DCDevice>();
        Process _FileSyncProcess;
        static FileSyncGlobalManager _me;
        private object _myLocker = "FileSyncMangerLocker";

        static public FileSyncGlobalManager Instance
        {
            get
            {
                if (_me == null)
                {
                    _me = new FileSyncGlobalManager();
                }
                return _me;
            }
        }

        public void AddAutoSyncCheckingrequest(DCDevice device)
        {
            lock (_myLocker)
            {
                DCDevice existingdevice = null;

                // A device appears in the queue at most once per MAC address; a repeat request
                // drops the older entry and goes to the back of the queue.
                foreach (DCDevice dev in _pendingSyncCheckingList)
                {
                    //If there is an existing request for the same mac device then replace it
                    //to force it to check for the latest files.
                    if (device != null && dev.macAddress.Equals(device.macAddress))
                    {
                        existingdevice = dev;
                        break;
                    }

                }

                if (existingdevice != null)
                {
                    _pendingSyncCheckingList.Remove(existingdevice);
                }

                // A null device is still queued, because the MAC comparison above is skipped for
                // it.
                _pendingSyncCheckingList.Add(device);
            }
            // Called outside the lock; ProcessAutoSyncCheckingRequest takes the lock itself and
            // starts a process only when none is running.
            ProcessAutoSyncCheckingRequest();
        }

        void StartProcess(DCDevice device, bool silent)
        {
            AthTrace.Debug("Starting FileSyncApp");
            _FileSyncProcess = new System.Diagnostics.Process();
            _FileSyncProcess.Exited += new EventHandler(ProcessExit);
            // Exited starts the next queued device once this sync process ends.
            _FileSyncProcess.EnableRaisingEvents = true;
            _FileSyncProcess.StartInfo.FileName = "FolderSyncApp.exe";
            // Arguments are the silent flag, MAC, IP, the quoted name with inner quotes escaped,
            // and the device type as an integer; a device named Bob "2" becomes "Bob \"2\"".
            _FileSyncProcess.StartInfo.Arguments = silent.ToString() + " " + device.macAddress.ToString()+ " " + device.ipAddress.ToString()+ " \"" + (device.name ?? "").Replace("\"", "\\\"") + "\" " + ((int)device.type).ToString();
            _FileSyncProcess.Start();
        }

        /// <summary>
        /// Handler invoked when a sync process has exited.
        /// </summary>
        /// <param name="sender">Ignored</param>
        /// <param name="e">Ignored</param>
        void ProcessExit(object sender, EventArgs e)
        {
            AthTrace.Debug("Sync process exited");
            ProcessAutoSyncCheckingRequest();
        }
        /// <summary>
        /// Open sync window and start syncing the shared folder between this pc and the given 
        /// device, unless a sync process is already running.
        /// </summary>
        /// <param name="dev">The device with which the pc needs to sync the files. This should be
        /// a connected device</param>
        /// <returns>true indicates a new process was invoked, else an existing process is still
        /// running</returns>
        public bool OpenFileSyncWindow(DCDevice dev)
        {
            lock (_myLocker)
            {
                //Check if a sync process is running?
                if ((_FileSyncProcess != null) && !_FileSyncProcess.HasExited)
                {
                    AthTrace.Debug("FileSyncApp is already running");
                    return false;
                }
                else
                {
                    StartProcess(dev, false);
                }

            }
            return true;
        }
        /// <summary>
        /// Called by the AddAutoSyncCheckingrequest to start autosync requests..
        /// This will start the process with silent flag as true.
        /// </summary>
        void ProcessAutoSyncCheckingRequest()
        {
            lock (_myLocker)
            {
                //Check if a sync process is running?
                DCDevice dev = null;

                // The queue is drained one device per call, oldest first, and only while no sync
                // process is alive.
                if ((_FileSyncProcess == null) || (_FileSyncProcess.HasExited))
                {
                    if (_pendingSyncCheckingList.Count > 0)
                    {
                        dev = _pendingSyncCheckingList[0];
                        _pendingSyncCheckingList.RemoveAt(0);
                        StartProcess(dev, true);
                    }
                }
            }
        }
    }
}
