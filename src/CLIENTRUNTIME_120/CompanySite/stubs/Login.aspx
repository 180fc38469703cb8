<%-- Stand-in for the broker's sign-in service: a user id of the Users data signs in, with no password. --%>
<%@ Page Language="C#" %>
<script runat="server">
    protected void btnSignIn_Click(object sender, EventArgs e)
    {
        if (FT.SessionManager.GetLoggedinUser.GetUserRow(txtUserId.Text.Trim()) != null)
        {
            FormsAuthentication.RedirectFromLoginPage(txtUserId.Text.Trim(), false);
        }
        else
        {
            lblMessage.Text = "Unknown user id.";
        }
    }
</script>
<!DOCTYPE html>
<html>
<head>
    <title>Sign In</title>
</head>
<body>
    <form id="frmLogin" runat="server">
    User Id <asp:TextBox ID="txtUserId" runat="server" />
    <asp:Button ID="btnSignIn" runat="server" Text="Sign In" OnClick="btnSignIn_Click" />
    <asp:Label ID="lblMessage" runat="server" />
    </form>
</body>
</html>
