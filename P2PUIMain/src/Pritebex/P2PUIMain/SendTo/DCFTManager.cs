/*
 * Sends files to a device: it keeps the files handed in by the Explorer SendTo link, copies them
 * to the device's shared folder with a result per file, and adds or removes that SendTo link.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using Pritebex.Trace;

namespace Pritebex.P2PUIMain.SendTo
{
    /// <summary>
    /// The single instance is created on first use. ShowFileTransferWizard fills Files and
    /// SrcFolderPath, and DestFolderPath has to be set before CopyFiles runs. The SendTo link
    /// methods are static and do not need the instance.
    /// </summary>
    public class DCFTManager
    {
        /// <summary>Shell file-operation result codes, as shown per file by the transfer page.</summary>
        public enum DE_Error
        {
            DE_SUCCESS = 0,
            DE_SAMEFILE = 0x71,
            DE_MANYSRC1DEST = 0x72,
            DE_OPCANCELLED = 0x75,
            DE_DESTSUBTREE = 0x76,
            DE_ACCESSDENIEDSRC = 0x78,
            DE_PATHTOODEEP = 0x79,
            DE_INVALIDFILES = 0x7C,
            DE_DESTSAMETREE = 0x7D,
            DE_FLDDESTISFILE = 0x7E,
            DE_FILEDESTISFLD = 0x80,
            DE_FILENAMETOOLONG = 0x81,
            DE_DEST_IS_CDROM = 0x82,
            DE_DEST_IS_DVD = 0x83,
            DE_DEST_IS_CDRECORD = 0x84,
            DE_FILE_TOO_LARGE = 0x85,
            DE_SRC_IS_CDROM = 0x86,
            DE_SRC_IS_DVD = 0x87,
            DE_SRC_IS_CDRECORD = 0x88,
            DE_ERROR_MAX = 0xB7,
            DE_ERROR_UNKNOWN = 0x402,
            DE_ERROR_CANCEL = 0x4C7,
            ERRORONDEST = 0x10000,
        }

        public enum FileTransferEventType
        {
            FT_EVENT_POSTTRANSFER,
            FT_EVENT_MESSAGE,
        }

        public class FileTransferEventArgs
        {
            public FileTransferEventType Type;
            public DE_Error Error;
            public string RawFileName;
            public string Message;

            /// <summary>
            /// Used for a plain text message; Error and RawFileName keep their defaults.
            /// </summary>
            public FileTransferEventArgs(string message)
            {
                Type = FileTransferEventType.FT_EVENT_MESSAGE;
                Message = message;
            }

            /// <summary>
            /// Used for one file's result once its copy has been tried.
            /// </summary>
            public FileTransferEventArgs(string rawFileName, DE_Error error)
            {
                Type = FileTransferEventType.FT_EVENT_POSTTRANSFER;
                RawFileName = rawFileName;
                Error = error;
            }
        }

        static DCFTManager _instance;
        public static DCFTManager Instance { get { return _instance ?? (_instance = new DCFTManager()); } }

        /// <summary>
        /// The add and remove methods both use this name, so renaming it leaves earlier links
        /// behind.
        /// </summary>
        const string LinkName = "Direct Connect Device.lnk";

        /// <summary>
        /// A public field; ShowFileTransferWizard replaces the whole list rather than adding to it.
        /// </summary>
        public List<string> Files = new List<string>();
        public string SrcFolderPath { get; set; }
        public string DestFolderPath { get; set; }
        public bool CloseAfterTransfer { get; set; }

        /// <summary>Takes the '?'-joined file list of a SendTo launch and opens the SendTo wizard.</summary>
        public void ShowFileTransferWizard(object fileList)
        {
            // For example, "C:\a.txt?C:\b.txt?" gives two files; empty pieces are dropped. A null
            // fileList throws here.
            Files = new List<string>(fileList.ToString().Split(new char[] { '?' }, StringSplitOptions.RemoveEmptyEntries));
            // The source folder comes from the first file only; with no files it is the empty
            // string.
            SrcFolderPath = Files.Count > 0 ? Path.GetDirectoryName(Files[0]) : "";
            new SendToMain().Show();
        }

        /// <summary>
        /// Copies each file into DestFolderPath, reporting one FT_EVENT_POSTTRANSFER per file with
        /// the share of files done as the percentage.
        /// </summary>
        public void CopyFiles(BackgroundWorker worker)
        {
            // With no files the loop never runs and no progress is reported.
            for (int i = 0; i < Files.Count; i++)
            {
                string file = Files[i];
                DE_Error result = CopyFile(file);
                AthTrace.Debug("File transfer " + file + " -> " + DestFolderPath + ": " + result);
                // Integer division: for three files the values are 33, 66 and 100. The worker
                // needs WorkerReportsProgress set, or ReportProgress throws
                // InvalidOperationException.
                worker.ReportProgress((i + 1) * 100 / Files.Count, new FileTransferEventArgs(file, result));
            }
        }

        /// <summary>
        /// Never throws: every failure becomes a DE_Error, so one bad file does not stop the rest.
        /// </summary>
        DE_Error CopyFile(string file)
        {
            try
            {
                // A folder given as a source is not copied.
                if (Directory.Exists(file))
                    return DE_Error.DE_INVALIDFILES;
                string dest = Path.Combine(DestFolderPath, Path.GetFileName(file));
                // A folder at the target name would make File.Copy fail, so it is reported on its
                // own.
                if (Directory.Exists(dest))
                    return DE_Error.DE_FILEDESTISFLD;
                // A file copied onto itself would fail, so full paths are compared, ignoring case.
                if (string.Equals(Path.GetFullPath(file), Path.GetFullPath(dest), StringComparison.OrdinalIgnoreCase))
                    return DE_Error.DE_SAMEFILE;
                // An existing file at the destination is overwritten.
                File.Copy(file, dest, true);
                return DE_Error.DE_SUCCESS;
            }
            catch (PathTooLongException) { return DE_Error.DE_PATHTOODEEP; }
            catch (FileNotFoundException) { return DE_Error.DE_INVALIDFILES; }
            catch (DirectoryNotFoundException) { return DE_Error.ERRORONDEST; }
            catch (UnauthorizedAccessException) { return DE_Error.DE_ACCESSDENIEDSRC; }
            catch (Exception) { return DE_Error.DE_ERROR_UNKNOWN; }
        }

        /// <summary>Puts a link to this program into the user's SendTo menu.</summary>
        public static void AddFileTransferLink()
        {
            try
            {
                string exe = System.Reflection.Assembly.GetEntryAssembly().Location;
                // Uses the WScript.Shell COM object with late binding through dynamic to write a
                // .lnk file.
                dynamic shell = Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell"));
                // Saving at the same path replaces a link that is already there.
                dynamic link = shell.CreateShortcut(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.SendTo), LinkName));
                link.TargetPath = exe;
                link.WorkingDirectory = Path.GetDirectoryName(exe);
                link.Save();
            }
            catch (Exception e)
            {
                // Failures are only logged; the caller is never told.
                AthTrace.Error("Failed to add the SendTo link", e);
            }
        }

        public static void RemoveFileTransferLink()
        {
            try
            {
                // File.Delete does not throw when the link is already missing.
                File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.SendTo), LinkName));
            }
            catch (Exception e)
            {
                AthTrace.Error("Failed to remove the SendTo link", e);
            }
        }
    }
}
