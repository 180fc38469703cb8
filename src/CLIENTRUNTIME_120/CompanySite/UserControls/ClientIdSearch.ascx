<%@ Control Language="C#" AutoEventWireup="true" CodeFile="ClientIdSearch.ascx.cs" Inherits="FTWebControl.ClientIdSearch" %>
Client Id <asp:TextBox ID="txtClientId" runat="server" />
Group <asp:DropDownList ID="ddlGroupId" runat="server" />
