<%@ Page Language="C#" AutoEventWireup="true" Inherits="FileSharingWebSite.Mobile.DefaultMobile" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Shared Files</title>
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
    </form>
</body>
</html>
