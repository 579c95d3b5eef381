using System;
using System.Web;
using System.Web.UI;

namespace FileSharingWebSite
{
	/// <summary>
	/// Base for pages that need the host metadata and mobile detection; each instance hooks its own
	/// Init handler in the constructor.
	/// </summary>
	public class BasePage : Page
	{
		public BasePage()
		{
			Init += new EventHandler(BasePage_Init);
		}

		/// <summary>
		/// Runs at Init, so the page must have a server-side head element or Header is null here.
		/// </summary>
		private void BasePage_Init(object sender, EventArgs e)
		{
			System.Web.UI.HtmlControls.HtmlMeta versionMeta = new System.Web.UI.HtmlControls.HtmlMeta();
			versionMeta.Name = "DCVersion";
			versionMeta.Content = "1.1";
			Header.Controls.Add(versionMeta);

			System.Web.UI.HtmlControls.HtmlMeta hostNameMeta = new System.Web.UI.HtmlControls.HtmlMeta();
			hostNameMeta.Name = "DCHostName";
			// Reading this property first touches ConfigurationSettings and triggers its static
			// load; the content is empty when the config read failed.
			hostNameMeta.Content = ConfigurationSettings.ServerName; 
			Header.Controls.Add(hostNameMeta);
		}

        /// <summary>
        /// Checks run cheapest first and stop at the first hit, so any match anywhere means mobile.
        /// </summary>
        public bool IsMobileBrowser()
        {
            //GETS THE CURRENT USER CONTEXT
            HttpContext context = HttpContext.Current;

            //FIRST TRY BUILT IN ASP.NT CHECK
            if (context.Request.Browser.IsMobileDevice)
            {
                return true;
            }
            //THEN TRY CHECKING FOR THE HTTP_X_WAP_PROFILE HEADER
            if (context.Request.ServerVariables["HTTP_X_WAP_PROFILE"] != null)
            {
                return true;
            }
            //THEN TRY CHECKING THAT HTTP_ACCEPT EXISTS AND CONTAINS WAP
            if (context.Request.ServerVariables["HTTP_ACCEPT"] != null &&
                context.Request.ServerVariables["HTTP_ACCEPT"].ToLower().Contains("wap"))
            {
                return true;
            }
            //AND FINALLY CHECK THE HTTP_USER_AGENT 
            //HEADER VARIABLE FOR ANY ONE OF THE FOLLOWING
            if (context.Request.ServerVariables["HTTP_USER_AGENT"] != null)
            {
                //Create a list of all mobile types
                string[] mobiles =
                    new[]
                    {
                        "midp", "j2me", "avant", "docomo", "novarra", "palmos", "palmsource", 
                        "240x320", "opwv", "chtml", 
                        "pda", "windows ce", "mmp/", "blackberry", "mib/", "symbian", 
                        "wireless", "nokia", "hand", "mobi", "phone", "cdm", "up.b", "audio", 
                        "SIE-", "SEC-", "samsung", "HTC", "mot-", "mitsu", "sagem", "sony"
                        , "alcatel", "lg", "eric", "vx", "NEC", "philips", "mmm", "xx", "panasonic", "sharp", 
                        "wap", "sch", "rover", "pocket", "benq", "java", "pt", "pg", "vox", "amoi", 
                        "bird", "compal", "kg", "voda", "sany", "kdd", "dbt", "sendo", "sgh", "gradi", "jb",
                        "dddi", "moto","iphone"
                    };

                //Loop through each item in the list created above 
                //and check if the header contains that text
                foreach (string s in mobiles)
                {
                    // Plain substring match on the lowercased agent, so short tokens like "lg",
                    // "pt" or "xx" can match desktop agents too.
                    if (context.Request.ServerVariables["HTTP_USER_AGENT"].
                                                        ToLower().Contains(s.ToLower()))
                    {
                        return true;
                    }
                }
            }

            // Reached only when no header matched or the user agent header was absent.
            return false;
        }
    }
}
