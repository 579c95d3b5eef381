using System.Web;
using System.Web.UI;

namespace FileSharingWebSite
{
    /// <summary>
    /// Shows a message box in the browser by adding an alert to the current page's startup script.
    /// </summary>
    public static class WebMsgBox
    {
        public static void Show(string message)
        {
            Page page = HttpContext.Current.Handler as Page;
            if (page != null)
            {
                page.ClientScript.RegisterStartupScript(typeof(WebMsgBox), "WebMsgBox",
                    "alert('" + HttpUtility.JavaScriptStringEncode(message) + "');", true);
            }
        }
    }
}
