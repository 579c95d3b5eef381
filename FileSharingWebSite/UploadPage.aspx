<%@ Page Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" Inherits="FileSharingWebSite.UploadPage" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2><asp:Label ID="BrowseTitle" runat="server" Text="Select the files to upload" /></h2>
    <asp:FileUpload ID="FileUpload1" runat="server" multiple="multiple" />
    <asp:Button ID="UploadBtn" runat="server" Text="Upload" OnClick="UploadBtn_Click" />
    <p><asp:Label ID="UploadResultLbl" runat="server" Text="Upload result" /></p>
    <asp:TextBox ID="UploadResultTxt" runat="server" TextMode="MultiLine" ReadOnly="true" Rows="6" Columns="60" />
</asp:Content>
