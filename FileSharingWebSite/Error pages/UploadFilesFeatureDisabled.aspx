<%@ Page Language="C#" MasterPageFile="~/SiteMaster.master" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>Upload disabled</h2>
    <p>The host does not allow uploading files.</p>
</asp:Content>
