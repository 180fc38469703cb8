<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/MF/MasterPages/Transactions.master" CodeFile="frmPlaceOrder.aspx.cs" Inherits="MF_frmPlaceOrder" %>
<%@ MasterType VirtualPath="~/MF/MasterPages/Transactions.master" %>
<asp:Content ID="cntPlaceOrder" ContentPlaceHolderID="cphTransactions" runat="server">
    <%= Master.TransactionType == "R" ? "Units" : "Amount" %> <asp:TextBox ID="txtQuantity" runat="server" />
    <asp:Button ID="btnSubmit" runat="server" Text="Submit" OnClick="btnSubmit_Click" />
</asp:Content>
