<%@ Page Language="C#" AutoEventWireup="true" Inherits="FileSharingWebSite.DefaultView" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Shared Files</title>
</head>
<body>
    <form id="form1" runat="server">
        <h1>Shared Files</h1>
        <p>This browser does not accept cookies, so only the list of shared files is offered:
            <a href="SharedFilesTreeView.aspx">Shared Files</a></p>
    </form>
</body>
</html>
