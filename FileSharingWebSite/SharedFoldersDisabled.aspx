<%@ Page Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" Inherits="FileSharingWebSite.SharedFoldersDisabled" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2><asp:Label ID="AccessDeniedTitleLbl" runat="server" Text="Access denied" /></h2>
    <p><asp:Label ID="AccessDeniedDescLbl" runat="server" Text="The host has turned file sharing off." /></p>
</asp:Content>
