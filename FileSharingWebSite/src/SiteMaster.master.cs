/*
 * Master page whose load handler appends the configured server name, in double quotes, to the
 * welcome label text for every page that uses it.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using System.Resources;

namespace FileSharingWebSite
{
    public class SiteMaster : System.Web.UI.MasterPage
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.Label WelcomeMsgLbl;
        protected System.Web.UI.WebControls.TreeView NavigationTree;
        protected System.Web.UI.WebControls.ContentPlaceHolder ContentPlaceHolder1;
        protected System.Web.UI.WebControls.SiteMapDataSource SiteMasterMap;
       
        protected void Page_Load(object sender, EventArgs e)
        {
            string strServerName = FileSharingWebSite.ConfigurationSettings.ServerName;
            // Appends to the greeting from the markup; a null server name leaves empty quotes.
            this.WelcomeMsgLbl.Text += " \"" + strServerName + "\"";
        }
    }


}
