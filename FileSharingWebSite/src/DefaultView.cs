using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using System.Resources;

namespace FileSharingWebSite
{
    /// <summary>
    /// Class that displays shared files and uploaded files as a web page
    /// </summary>
    public class DefaultView : BasePage
    {
        /// <summary>
        /// Page body is built in markup; the class adds nothing beyond the BasePage metadata.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlForm form1;

        
        protected void Page_Load(object sender, EventArgs e)
        {
        }

    }
}
