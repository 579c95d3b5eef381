<%@ Page Language="C#" AutoEventWireup="true" Inherits="FileSharingWebSite.UploadPageMobile" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Upload Files</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Image ID="Image1" runat="server" ImageUrl="~/FS_Web_Supporting_Files/folder1.ico" />
        <asp:Label ID="WelcomeMsgLbl" runat="server" Text="Welcome to" />
        <asp:TreeView ID="NavigationTree" runat="server">
            <Nodes>
                <asp:TreeNode Text="Shared Files" NavigateUrl="~/SharedFilesTreeView.aspx" />
                <asp:TreeNode Text="Upload Files" NavigateUrl="~/UploadPage.aspx" />
            </Nodes>
        </asp:TreeView>
        <p><asp:Label ID="BrowseTitle" runat="server" Text="Select a file to upload" /></p>
        <asp:FileUpload ID="FileUpload1" runat="server" />
        <asp:Label ID="uploadWarning" runat="server" Visible="false" Text="This browser cannot select files for upload." />
        <asp:Button ID="UploadBtn" runat="server" Text="Upload" OnClick="UploadBtn_Click" />
        <p><asp:Label ID="UploadSummary" runat="server" /></p>
    </form>
</body>
</html>
