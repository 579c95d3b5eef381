/*
 * Desktop upload page. The constructor reads three settings from ConfigurationSettings: whether
 * uploads are allowed, where files are stored and the size limit in bytes. Page_Load sends clients
 * to an error page when uploads are off, or to the mobile upload page on the first request from a
 * mobile browser. The button handler sets the thread culture from the browser's first language and
 * loads localized labels into fields through LoadStrings. It then saves each posted file within
 * the limit to the upload folder, writes a per-file report into UploadResultTxt and adds a Refresh
 * header so the page reloads after the configured period.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Threading;
using System.Globalization;
using System.Resources;
using System.Reflection;
using System.IO;

namespace FileSharingWebSite
{
    public partial class UploadPage : BasePage
    {

        private bool UploadEnabled;
        private string UploadPath;
        /// <summary>
        /// Limit in bytes, derived in the constructor from a value in megabytes.
        /// </summary>
        private int MaxUploadSize;

        protected void Page_Load(object sender, EventArgs e)
        {
            // The disabled check also runs on postbacks, so a disabled feature turns away button
            // posts too; the mobile transfer happens only on the first request.
            if (!Page.IsPostBack || UploadEnabled == false) {
                Trace.Write("Upload page is called");
                if (UploadEnabled == false)
                {
                    Server.Transfer("~/Error pages/UploadFilesFeatureDisabled.aspx");
                }
                else if (IsMobileBrowser())
                {
                    Server.Transfer("~/UploadPageMobile.aspx");
                }
            }
            // Results are hidden on every load; on a postback ASP.NET runs the click handler after
            // Page_Load, and that handler shows them again.
            UploadResultTxt.Visible = false;
            UploadResultLbl.Visible = false;
        }

	public UploadPage()
        {
            UploadEnabled = ConfigurationSettings.UploadEnabled;
            UploadPath = ConfigurationSettings.UploadPath;
            // Configured megabytes to bytes, e.g. 10 becomes 10 * 1024 * 1024 = 10485760.
            MaxUploadSize = ConfigurationSettings.MaxUploadSize * 1024 * 1024;
            Trace.Write("Reading host configurations, Upload Enabled = " + UploadEnabled.ToString() + " Upload Path = " + UploadPath.ToString() + " Max Upload size = " + MaxUploadSize.ToString());
	}

        protected void UploadBtn_Click(object sender, EventArgs e) {
            try {

                // Getting client browser setting for locale
                CultureInfo ci;
                string lang = "en-US";

                // Converting string to IETF known Language tags, refer http://msdn.microsoft.com/en-us/library/system.globalization.cultureinfo.aspx
                // if lang is neutral e.g. ja, falls back to en-US thus to avoid exceptions
                try {
                    if (Request.UserLanguages != null)
                        lang = Request.UserLanguages[0];
                    // Only the first, most preferred browser language is tried; a name that
                    // CultureInfo rejects with ArgumentException falls back to en-US below. The
                    // culture chosen here also sets the number format used by GetFileSizeAsString.
                    Thread.CurrentThread.CurrentCulture = new CultureInfo(lang);
                } catch (ArgumentException a) {
                    Trace.Write("The client's browser setting is neutral e.g. ja instead of ja-JP, excep = " + a.Message.ToString());
                    lang = "en-US";
                    Thread.CurrentThread.CurrentCulture = new CultureInfo(lang);
                }
                // Resources are looked up in the App_GlobalResources assembly; rm must be set
                // before LoadStrings, which does nothing while it is null.
                rm = new ResourceManager("Resources.Resource", Assembly.Load("App_GlobalResources"));
                ci = Thread.CurrentThread.CurrentCulture;
                // Fills the message fields used in the loop below, so it must stay ahead of the
                // loop.
                LoadStrings(ci);

                // Getting list of all files selected
                HttpFileCollection uploadedFiles = Request.Files;

                // Boilerplating
                for (int i = 0; i < uploadedFiles.Count; i++)
                {
                    // Sinlge File
                    HttpPostedFile userPostedFile = uploadedFiles[i];
                    // Check if file is empty or not uploaded from browser
                    if (userPostedFile.ContentLength > 0)
                    {
                        int postedSize = userPostedFile.ContentLength;
                        // A file exactly at the limit is accepted because the test is >=; with a
                        // 10 MB limit, 10485760 bytes is saved and 10485761 is refused.
                        if (MaxUploadSize >= postedSize)
                        {
                            // Path.GetFileName strips any directory part the client sent with the
                            // name, so the file is written directly into UploadPath.
                            userPostedFile.SaveAs(UploadPath + "\\" + Path.GetFileName(userPostedFile.FileName));
                            UploadResultTxt.Visible = true;
                            UploadResultLbl.Visible = true;
                            // Green is set only for the first file, so a later success does not
                            // reset a red colour left by an earlier failure.
                            if (i == 0)
                                UploadResultTxt.ForeColor = System.Drawing.Color.Green;
                            // Successes accumulate: from the second file on, the new report is
                            // appended after a line break rather than replacing the text.
                            UploadResultTxt.Text = (i > 0 ? UploadResultTxt.Text + Environment.NewLine : "") + uploadRes + " " + success + Environment.NewLine + fileName + " " + userPostedFile.FileName + Environment.NewLine + fileSize + " " + GetFileSizeAsString(postedSize);
                        } else
                        {
                            UploadResultTxt.Visible = true;
                            UploadResultLbl.Visible = true;
                            UploadResultTxt.ForeColor = System.Drawing.Color.Red;
                            // A refused file replaces everything reported so far with its own
                            // failure report, including the limit formatted by
                            // GetFileSizeAsString.
                            UploadResultTxt.Text = uploadRes + " " + failure + Environment.NewLine + fileName + " " + userPostedFile.FileName + Environment.NewLine
                                + reason + " " + exceededMaxSize + Environment.NewLine + fileSize + " " + GetFileSizeAsString(postedSize) + Environment.NewLine
                                + maxAllowedSize + " " + GetFileSizeAsString(MaxUploadSize);
                        }
                        

                        
                    } else
                    {
                        UploadResultTxt.Visible = true;
                        UploadResultLbl.Visible = true;
                        UploadResultTxt.ForeColor = System.Drawing.Color.Red;
                        // An empty file name means the input was left blank, as opposed to a
                        // chosen file with zero bytes.
                        if (userPostedFile.FileName.Equals(""))
                        {
                            UploadResultTxt.Text = selectFile;
                        } else
                        {
                            UploadResultTxt.Text = emptyFileUpload;
                        }
                    }
               }

                // Refreshes page after the configured interval
                string reloadInterval  = ConfigurationSettings.TimeOutPeriod;
                // Set after the loop whatever the outcome; the configured text is passed through
                // unchanged as the Refresh header value.
                ReloadAfterSeconds(reloadInterval);

            }
            catch (Exception exp)
            {
                // Any exception escaping the steps above, including one from SaveAs, ends here
                // with only the generic failure message.
                Trace.Write("Exception while uploading file exception description = \"" + exp.Message.ToString() + "\"");
                UploadResultTxt.Visible = true;
                UploadResultLbl.Visible = true;
                UploadResultTxt.ForeColor = System.Drawing.Color.Red;
                UploadResultTxt.Text = uploadRes + " " + failure;
            }
        }

        // Converts long to file size from bytes to GB
        private string GetFileSizeAsString(long size)
        {
            // Divides by 1024 until the value is under 1024 or the GB unit is reached; 100.0 * len
            // / 1024.0 / 100.0 equals len / 1024. Example: 1536 becomes 1.5, giving "1.5 KB";
            // 10485760 goes to 10240 and then 10, giving "10 MB".
            double len = size;
            string[] sizes = { "{0} " + bytes, "{0} " + kb, "{0} " + mb, "{0} " + gb };
            int order = 0;
            while (order < sizes.Length - 1 && len >= 1024) {
                order++;
                len = 100.0 * len / 1024.0 / 100.0;
            }
            // The pattern keeps at most two decimals, with the group and decimal separators of the
            // current culture; the unit labels come from LoadStrings.
            return  string.Format(sizes[order], len.ToString("###,###,##0.##"));
        }

       // Reloads the page after s seconds
	private void ReloadAfterSeconds(string reloadInterval) {
            // Expires = 0 stops the browser from reusing a cached copy on reload. Clear discards
            // buffered output but not headers. The Refresh header makes the browser reload after
            // the given number of seconds, e.g. "5".
            Response.Expires = 0;
            Response.Buffer = true;
            Response.Clear();
            Response.AddHeader("Refresh", reloadInterval);
	}
        
        /// <summary>
        /// Created on each click; a page instance serves one request, so these fields hold strings
        /// only for the current postback.
        /// </summary>
        private ResourceManager rm;
        private string uploadRes, success, failure, fileName, fileSize, reason, exceededMaxSize, maxAllowedSize, selectFile, emptyFileUpload, bytes, kb, mb, gb;
        /// <summary>
        /// Reads each label for the given culture; ResourceManager falls back through parent
        /// cultures to the neutral resources, and any exception replaces every string with English
        /// defaults.
        /// </summary>
        private void LoadStrings(CultureInfo ci)
        {
            try
            {
                // While rm is null the fields keep their current values, which on a fresh page
                // instance are null.
                if (rm != null)
                {
                    uploadRes = rm.GetString("UploadResult", ci);
                    success = rm.GetString("Success", ci);
                    failure = rm.GetString("Failure", ci);
                    fileName = rm.GetString("FileName", ci);
                    fileSize = rm.GetString("fileSize", ci);
                    reason = rm.GetString("Reason", ci);
                    exceededMaxSize = rm.GetString("ExceedMaxSize", ci);
                    maxAllowedSize = rm.GetString("MaxAllowedSize", ci);
                    selectFile = rm.GetString("SelectFile", ci);
                    emptyFileUpload = rm.GetString("EmptyFileUpload", ci);
                    bytes = rm.GetString("Bytes", ci);
                    kb = rm.GetString("Kb", ci);
                    mb = rm.GetString("Mb", ci);
                    gb = rm.GetString("Gb", ci);
                }
            }
            catch (Exception e)
            {
                Trace.Write("Exception occurred while reading from Resource file, details = \"" + e.Message.ToString() + "\"");
                uploadRes = "Upload Result:";
                success = "Success";
                failure = "Failure";
                fileName = "FileName:";
                fileSize = "fileSize:";
                reason = "Reason:";
                exceededMaxSize = "Exceeded Maximum size allowed.";
                maxAllowedSize = "Maximum file size allowed:";
                selectFile = "Select file before uploading.";
                emptyFileUpload = "Please do not upload an empty file.";
                bytes = "bytes";
                kb = "KB";
                mb = "MB";
                gb = "GB";
            }
        }
    }
}
