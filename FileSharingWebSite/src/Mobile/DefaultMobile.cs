/*
 * Mobile start page that, on every load, appends the configured server name in double quotes to
 * the welcome label's text.
 */
namespace FileSharingWebSite.Mobile
{
    using System;
    using System.Configuration;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;

    public class DefaultMobile : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.Image Image1;
        protected System.Web.UI.WebControls.Label WelcomeMsgLbl;
        protected System.Web.UI.WebControls.TreeView NavigationTree;

        protected void Page_Load(object sender, EventArgs e)
        {
            string strServerName = FileSharingWebSite.ConfigurationSettings.ServerName;
            // Appending keeps the greeting from the markup; a null server name concatenates as
            // empty, giving a pair of empty quotes.
            this.WelcomeMsgLbl.Text += " \"" + strServerName + "\"";
            
            
        }
    }
}
