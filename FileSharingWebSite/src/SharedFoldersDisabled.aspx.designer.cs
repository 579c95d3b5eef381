namespace FileSharingWebSite
{
    public partial class SharedFoldersDisabled
    {
        protected global::System.Web.UI.WebControls.Label AccessDeniedTitleLbl;
        protected global::System.Web.UI.WebControls.Label AccessDeniedDescLbl;
    }
}
