namespace FileSharingWebSite
{
    public partial class UploadPage
    {
        protected global::System.Web.UI.WebControls.Label BrowseTitle;
        protected global::System.Web.UI.WebControls.FileUpload FileUpload1;
        protected global::System.Web.UI.WebControls.Button UploadBtn;
        protected global::System.Web.UI.WebControls.Label UploadResultLbl;
        protected global::System.Web.UI.WebControls.TextBox UploadResultTxt;
    }
}
