<%@ Page Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" Inherits="FileSharingWebSite.SharedFiles" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server" />
