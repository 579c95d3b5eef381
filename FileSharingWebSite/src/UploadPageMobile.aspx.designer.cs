namespace FileSharingWebSite
{
    public partial class UploadPageMobile
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Image Image1;
        protected global::System.Web.UI.WebControls.Label WelcomeMsgLbl;
        protected global::System.Web.UI.WebControls.TreeView NavigationTree;
        protected global::System.Web.UI.WebControls.Label BrowseTitle;
        protected global::System.Web.UI.WebControls.FileUpload FileUpload1;
        protected global::System.Web.UI.WebControls.Label uploadWarning;
        protected global::System.Web.UI.WebControls.Button UploadBtn;
        protected global::System.Web.UI.WebControls.Label UploadSummary;
    }
}
