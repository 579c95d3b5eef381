/*
 * Mobile upload page with the same configuration-driven flow as the desktop page but a shorter
 * report. The constructor reads the upload switch, folder and byte limit. Page_Load turns clients
 * away when uploads are off, appends the configured server name to the welcome label, hides the
 * summary and shows a warning to Internet Explorer Mobile on Windows CE. The button handler
 * localizes its messages, saves each posted file within the limit and writes a short HTML summary
 * into UploadSummary. It asks the browser to reload after five seconds only when a file was saved.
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
using System.IO;
using System.Globalization;
using System.Threading;
using System.Resources;
using System.Reflection;


namespace FileSharingWebSite
{
    public partial class UploadPageMobile : BasePage
    {
        private bool UploadEnabled;
        private string UploadPath;
        private int MaxUploadSize;

        protected void Page_Load(object sender, EventArgs e)
        {
            // As on the desktop page, the disabled check also covers postbacks; no mobile transfer
            // is needed here because the desktop page transfers mobile clients to this one.
            if (!Page.IsPostBack || UploadEnabled == false) {
                Trace.Write("Upload page for mobile called");
                if (UploadEnabled == false)
                {
                    Trace.Write("Upload is disabled, redirecting to error page");
                    Server.Transfer("~/Error pages/UploadFilesFeatureDisabled.aspx");
                }
            }

            // Rendering Welcome message on the page
            String serverName = ConfigurationSettings.ServerName;
            // Appends the server name in quotes to whatever text the label already holds.
            WelcomeMsgLbl.Text += " \"" + serverName + "\"";
            UploadSummary.Visible = false;

            // if IE mobile then making a message visible that js feature isn't available
            if (Request.Browser.IsBrowser("WinCE") && Request.UserAgent.Contains("IEMobile")) {
                // The warning is shown only when the capabilities report WinCE and the user-agent
                // also contains IEMobile.
                Trace.Write("Making the label visible");
                uploadWarning.Visible = true;
            } else {
                Trace.Write("Request is from " + Request.Browser.Browser);
                Trace.Write(Request.UserAgent.ToString());    
            }
        }

        public UploadPageMobile()
        {
            UploadEnabled = ConfigurationSettings.UploadEnabled;
            UploadPath = ConfigurationSettings.UploadPath;
            // Megabytes to bytes: a configured 5 becomes 5 * 1024 * 1024 = 5242880.
            MaxUploadSize = ConfigurationSettings.MaxUploadSize * 1024 * 1024;
            Trace.Write("Reading host configurations, Upload Enabled = " + UploadEnabled.ToString() + " Upload Path = " + UploadPath.ToString() + " Max Upload size = " + MaxUploadSize.ToString());
        }

        protected void UploadBtn_Click(object sender, EventArgs e)
        {

            try {

                // Getting client browser setting for locale
                CultureInfo ci;
                string lang = "en-US";

                // Converting string to IETF known Language tags, refer http://msdn.microsoft.com/en-us/library/system.globalization.cultureinfo.aspx
                // if lang is neutral e.g. ja, falls back to en-US thus to avoid exceptions
                try {
                    if (Request.UserLanguages != null)
                        lang = Request.UserLanguages[0];
                    // Only the first browser language is tried; an ArgumentException from the name
                    // falls back to en-US.
                    Thread.CurrentThread.CurrentCulture = new CultureInfo(lang);
                }
                catch (ArgumentException a) {
                    Trace.Write("The client's browser setting is neutral e.g. ja instead of ja-JP, excep = " + a.Message.ToString());
                    lang = "en-US";
                    Thread.CurrentThread.CurrentCulture = new CultureInfo(lang);
                }
                // rm must exist before LoadStrings runs, and the messages must be loaded before
                // the loop reads them.
                rm = new ResourceManager("Resources.Resource", Assembly.Load("App_GlobalResources"));
                ci = Thread.CurrentThread.CurrentCulture;
                LoadStrings(ci);

                // Getting list of all files selected
                HttpFileCollection uploadedFiles = Request.Files;

                // Boilerplating
                for (int i = 0; i < uploadedFiles.Count; i++) {
                    // Sinlge File
                    HttpPostedFile userPostedFile = uploadedFiles[i];
                    // Check if file is empty or not uploaded from browser
                    if (userPostedFile.ContentLength > 0) {
                        int postedSize = userPostedFile.ContentLength;
                        // Accepted when size <= limit, so a file of exactly MaxUploadSize bytes is
                        // saved.
                        if (MaxUploadSize >= postedSize) {
                            // GetFileName drops any client-side directory, so the file is written
                            // straight into UploadPath.
                            userPostedFile.SaveAs(UploadPath + "\\" + Path.GetFileName(userPostedFile.FileName));
                            UploadSummary.Visible = true;
                            if (i == 0)
                                UploadSummary.ForeColor = System.Drawing.Color.Green;
                            // The summary is HTML in a Label, so successes are joined with <br />;
                            // green is set only for the first file.
                            UploadSummary.Text = (i > 0 ? UploadSummary.Text + "<br />" : "") + uploadSucceeded;

                            // Refreshes page after 5 seconds
                            Response.Expires = 0;
                            // These headers are set inside the success branch, so a refresh is
                            // requested only when at least one file was saved; Clear drops
                            // buffered output but keeps the headers.
                            Response.Buffer = true;
                            Response.Clear();
                            Response.AddHeader("Refresh", "5");
                        } else {
                            UploadSummary.Visible = true;
                            UploadSummary.ForeColor = System.Drawing.Color.Red;
                            // A too-large file replaces any earlier summary with the single
                            // failure message.
                            UploadSummary.Text = uploadFailed;
                        }
                    } else {
                        UploadSummary.Visible = true;
                        UploadSummary.ForeColor = System.Drawing.Color.Red;
                        // A blank name means nothing was chosen; otherwise the chosen file had
                        // zero bytes.
                        if (userPostedFile.FileName.Equals("")) {
                            UploadSummary.Text = selectFile;
                        } else {
                            UploadSummary.Text = emptyFileUpload;
                        }

                    }
                }
            } catch (Exception exp) {
                Trace.Write("Exception while uploading file exception description = \"" + exp.Message.ToString() + "\"");
                UploadSummary.Visible = true;
                UploadSummary.ForeColor = System.Drawing.Color.Red;
                // uploadRes and failure are filled by LoadStrings; if the error came before it ran
                // they are still null, and C# concatenates null as empty text.
                UploadSummary.Text = uploadRes + " " + failure;
            }
        }
        private ResourceManager rm;
        private string uploadRes, success, failure, fileName, fileSize, reason, exceededMaxSize, maxAllowedSize, selectFile, uploadSucceeded, uploadFailed, emptyFileUpload;
        /// <summary>
        /// Same lookup as the desktop page plus the UploadSucceeded and UploadFailed messages;
        /// nothing changes while rm is null, and an exception sets English defaults for every
        /// field.
        /// </summary>
        private void LoadStrings(CultureInfo ci) {
            try {
                if (rm != null) {
                    uploadRes = rm.GetString("UploadResult", ci);
                    success = rm.GetString("Success", ci);
                    failure = rm.GetString("Failure", ci);
                    fileName = rm.GetString("FileName", ci);
                    fileSize = rm.GetString("fileSize", ci);
                    reason = rm.GetString("Reason", ci);
                    exceededMaxSize = rm.GetString("ExceedMaxSize", ci);
                    maxAllowedSize = rm.GetString("MaxAllowedSize", ci);
                    selectFile = rm.GetString("SelectFile", ci);
                    uploadSucceeded = rm.GetString("UploadSucceeded", ci);
                    uploadFailed = rm.GetString("UploadFailed", ci);
                    emptyFileUpload = rm.GetString("EmptyFileUpload", ci);
                }
            }
            catch (Exception e) {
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
                uploadSucceeded = "Upload Succeeded";
                uploadFailed = "Upload Failed, File size exceeded";
                emptyFileUpload = "Please do not upload an empty file.";
            }
        }
    }
}
