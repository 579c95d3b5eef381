<%@ Page Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" Inherits="FileSharingWebSite.NoSharedFolders" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2><asp:Label ID="NoSharedFilesTitleLbl" runat="server" Text="No shared folders" /></h2>
    <p><asp:Label ID="NoSharedFilesDescLbl" runat="server" Text="The host has not shared any folder." /></p>
</asp:Content>
