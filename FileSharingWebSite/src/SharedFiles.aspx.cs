/*
 * Routes the first request for this view to a page suited to the client, using Server.Transfer so
 * the browser keeps the same URL. Mobile clients go to DefaultMobile.aspx. Desktop clients with
 * working JavaScript go to SharedFilesTreeView.aspx. Safari clients that refuse cookies go to
 * DefaultView.aspx. Desktop clients without JavaScript stay on this page. Both capability probes
 * need a round trip: each sends something to the browser (a cookie plus a redirect, or a redirect
 * script) and, on a later request, looks for the query flag and cookie that only a capable browser
 * sends back.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace FileSharingWebSite
{
    public partial class SharedFiles : BasePage
    {
        // Called when page is Called
        protected void Page_Load(object sender, EventArgs e)
        {
            // Only the initial GET is routed; postbacks to this page fall through and render it
            // unchanged.
            if (!Page.IsPostBack) 
            {             
                // Checks if browser is mobile, returns true if Mobile
                // http://msdn.microsoft.com/en-us/library/system.web.httpbrowsercapabilities.ismobiledevice.aspx
                HttpBrowserCapabilities browser = Request.Browser;
                 
                // IsMobileBrowser is inherited from BasePage; mobile clients never get the
                // JavaScript probe.
                if (IsMobileBrowser()) {
                    Trace.Write("Request is from Mobile device");

                    // Checking if device is cookie enabled or not
                    if (browser.Browser.Contains("Safari") && IsCookieDisabled()) {
                        // Reached only for Safari when its cookie probe failed; the && above keeps
                        // the probe, and its redirect, away from every other browser.
                        Trace.Write("Cookies are disabled by safari browser so showing DefaultView without upload capabilities");
                        // Showing default viewer using default.master
                        Server.Transfer("~/DefaultView.aspx");
                    }
                    
                    // Server.Transfer ends the current request, so this runs only when the Safari
                    // branch above did not transfer.
                    Trace.Write("Transferring to DefaultMobilePage.aspx");
                    // Transferring to DefaultMobile page using DefaultMobile.master
                    Server.Transfer("~/DefaultMobile.aspx");
                } else
                {
                    Trace.Write("Request is from non Mobile device");
                    // checks if browser supports java script
                    if (IsJSEnabled())
                    {
                        // Transfers to page with drop downs, default.master
                        Server.Transfer("~/SharedFilesTreeView.aspx");
                    }
                    else {
                        // Also reached on a desktop client's first visit: the page then renders
                        // carrying the injected redirect script, and a script-capable browser
                        // comes back with JScript=1 and is transferred.
                        Trace.Write("Javascript is disabled by the borwser");

                        // Checking if device is cookie enabled or not
                        if (browser.Browser.Contains("Safari") && IsCookieDisabled()) {
                            Trace.Write("Cookies are disabled by the safari browser hence only normal will be shown with no upload capabilities");
                            // Showing default viewer using default.master
                            Server.Transfer("~/DefaultView.aspx");
                        }

                        // By default shows this page without drop downs, default.master
                    }
                }
            }
        }

        #region Check for Client Level Support of cookie & JS
        
        /// <summary>
        /// Two-pass cookie test. A request without cookieCheck in its query gets a SupportCookies
        /// cookie and is redirected to the same URL with cookieCheck=true added. On that second
        /// request, cookies count as disabled if the browser capabilities say so or the cookie did
        /// not come back.
        /// </summary>
        private bool IsCookieDisabled() {
            string url = Request.RawUrl;
            if (Request.QueryString["cookieCheck"] == null) {
                try {
                    HttpCookie c = new HttpCookie("SupportCookies", "true");
                    Response.Cookies.Add(c);

                    // IndexOf > 0 means the raw URL already has a query, so the flag is joined
                    // with &; otherwise /SharedFiles.aspx becomes
                    // /SharedFiles.aspx?cookieCheck=true.
                    if (url.IndexOf("?") > 0)
                        url = url + "&cookieCheck=true";
                    else
                        url = url + "?cookieCheck=true";

                    // Redirect ends the response by aborting the thread, and that abort is
                    // re-raised after the empty catch, so on the first pass the checks below are
                    // not reached.
                    Response.Redirect(url);
                }
                catch { }
            }

            // Check if cookie is not set, returns true if not set 
            if (!Request.Browser.Cookies || Request.Cookies["SupportCookies"] == null) {
                return true;
            } else
                return false;
        }

        /// <summary>
        /// Returns true only when the request already carries a JScript query value (or, for
        /// Safari, a URL containing ?JScript=1). Otherwise it registers a startup script that
        /// reloads the page with JScript=1 appended, so only a browser that runs scripts ever comes
        /// back with the flag. Errors are traced and yield false.
        /// </summary>
        private bool IsJSEnabled()
        {
            bool value = false;
            try
            {
                HttpBrowserCapabilities browser = Request.Browser;

                // if browser is safari
                if (browser.Browser.Contains("Safari") && Request.Url.ToString().Contains("?JScript=1")) {
                    return true;
                }
            
                // Request.Url includes any existing query, so a URL with a query gets &JScript=1
                // and one without gets ?JScript=1; the result is JavaScript-encoded before going
                // into the script's string literal.
                string url = Request.Url + (Request.Url.Query.Length > 0 ? "&" : "?") + "JScript=1";

                    Page.ClientScript.RegisterStartupScript(
                        this.GetType(),
                        "redirect",
                        "window.location.href='" + HttpUtility.JavaScriptStringEncode(url) + "';",
                        true
                    );

                    if (Request.QueryString["JScript"] == null)
                        value = false;
                    else
                        value = true;

            }
            catch
            {
                Trace.Write("Exception occurred while trying to find whether JS is enabled");
            }
            return value;
        }
        #endregion

    }
}
