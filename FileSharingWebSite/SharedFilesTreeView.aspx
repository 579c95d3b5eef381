<%@ Page Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" Inherits="FileSharingWebSite.SharedFilesTreeView" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2><asp:Label ID="Label1" runat="server" Text="Shared Files" /></h2>
    <asp:TreeView ID="TreeView1" runat="server" OnTreeNodePopulate="TreeView1_TreeNodePopulate" OnSelectedNodeChanged="TreeView1_SelectedNodeChanged" />
</asp:Content>
