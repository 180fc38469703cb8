<%@ Page Language="C#" AutoEventWireup="true" CodeFile="frmViewScheme.aspx.cs" Inherits="MF_frmViewScheme" %>
<!DOCTYPE html>
<html>
<head>
    <title>Scheme Details</title>
</head>
<body>
    <form id="frmViewScheme" runat="server">
    <asp:DetailsView ID="dvSchemeDetails" runat="server" />
    </form>
</body>
</html>
