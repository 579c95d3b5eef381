namespace FileSharingWebSite
{
    public partial class NoSharedFolders
    {
        protected global::System.Web.UI.WebControls.Label NoSharedFilesTitleLbl;
        protected global::System.Web.UI.WebControls.Label NoSharedFilesDescLbl;
    }
}
