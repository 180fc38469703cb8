/*
 * Page for placing or changing an order in one scheme, driven by the query values SC (used as the
 * scheme code), Seq (an existing order number, absent for a new order) and Type, where "R" is a
 * redemption. Its master page holds the shared order form: on first load the page fills it with
 * exchanges, groups, the scheme and, when editing, the stored order. Admins then pick a client
 * through the master's button, which raises btnClickedEvent, while other users see their own folio
 * and holdings at once. Submit checks a redemption against the master's redeemable units, builds a
 * TransactionDetails and passes it to the master to store.
 */
using System;
using System.Data;
using System.Web.UI;
using FT.GenericBL;
using FT.GenericBL.FTWorkflow;
using FT.GenericBL.Services;
using FT.MutualFundBL;
using FT.SessionManager;

public partial class MF_frmPlaceOrder : Page
{
    private string strSchemeCode = string.Empty;
    private string strTransactionSeqNo = string.Empty;

    protected void Page_Init(object sender, EventArgs e)
    {
        // Subscribed in Init so the handler is attached before postback events are raised, which
        // happens after Load.
        Master.btnClickedEvent += Master_btnClickedEvent;
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // Fields do not survive between requests, so the query values are re-read on every load,
        // postbacks included, before any click handler uses them.
        strSchemeCode = Request.QueryString["SC"];
        // A missing Seq becomes empty, which every later check treats as a new order.
        strTransactionSeqNo = Request.QueryString["Seq"] ?? string.Empty;
        Master.TransactionType = Request.QueryString["Type"];
        Master.PageTitle = "Place Order";
        if (!IsPostBack)
        {
            Master.BindExchange();
            Master.BindGroupId();
            if (strTransactionSeqNo.Length > 0)
            {
                TransactionDetails objTransactionDetails = GetTransactionDetails();
                Master.ExchangeCode = objTransactionDetails.ExchangeCode.ToString();
                // Editing a redemption shows the stored Units; any other type shows the stored
                // Amount.
                txtQuantity.Text = (Master.TransactionType == "R" ? objTransactionDetails.Units : objTransactionDetails.Amount).ToString();
            }
            Master.SetSchemeBasicDetails(MFManager.GetSchemeDetails(strSchemeCode));
            // Admins choose the client later, so only the client id box is focused; other users
            // are their own client.
            if (GenericConfigManager.IsAdminUser)
            {
                Master.ClientIdFocus = "Y";
            }
            else
            {
                SetClientDetails(GetLoggedinUser.UserId, GetLoggedinUser.GroupId);
            }
        }
    }

    protected void Master_btnClickedEvent(object sender, EventArgs e)
    {
        SetClientDetails(Master.ClientId, Master.GroupId);
    }

    /// <summary>The order that Seq names, or a new one</summary>
    private TransactionDetails GetTransactionDetails()
    {
        // Each call re-reads the stored order, so a modification keeps its stored fields and
        // changes only what btnSubmit_Click sets.
        return strTransactionSeqNo.Length > 0 ? MFManager.GetTransactionDetails(strTransactionSeqNo) : new TransactionDetails();
    }

    /// <summary>To show the client's folio and holdings in the scheme</summary>
    private void SetClientDetails(string strUserId, string strGroupId)
    {
        // The mode as the enum's number in text: "1" for a new order, "2" for a modification.
        string strTransactionMode = ((int)(strTransactionSeqNo.Length > 0 ? TRANSACTIONMODE.Modify : TRANSACTIONMODE.New)).ToString();
        TransactionDetails objTransactionDetails = GetTransactionDetails();
        DataSet dsUserSchemeDetails = MFManager.GetUserSchemeDetails(strUserId, strGroupId, strSchemeCode);
        Master.SetUserSchemeDetails(dsUserSchemeDetails, strTransactionMode, objTransactionDetails);
        // Table 2 holds the client's folio in this scheme; without one, the scheme row in table 6
        // gives the AMC code and the client's folios with that AMC are used instead.
        if (dsUserSchemeDetails.Tables[2].Rows.Count == 0)
        {
            string strAMCCode = dsUserSchemeDetails.Tables[6].Rows[0]["sAMCCode"].ToString();
            Master.SetUserAMCTransactionDetails(strUserId, strGroupId, MFManager.GetUserAMCTransactionDetails(strUserId, strGroupId, strAMCCode), strTransactionMode, objTransactionDetails);
        }
    }

    protected void btnSubmit_Click(object sender, EventArgs e)
    {
        if (Master.OnSubmit())
        {
            double dblQuantity = 0;
            // Text that doesn't parse leaves the quantity at 0.
            double.TryParse(txtQuantity.Text.Trim(), out dblQuantity);
            // Only redemptions are checked, against the units the master reports as redeemable.
            if (Master.TransactionType == "R" && dblQuantity > Master.GetRedeemUnits())
            {
                Master.SetErrorMessage("The units to redeem are more than the current unit holding.", false);
                return;
            }
            TransactionDetails objTransactionDetails = GetTransactionDetails();
            objTransactionDetails.SchemeCode = strSchemeCode;
            objTransactionDetails.TransactionType = Master.TransactionType;
            if (Master.TransactionType == "R")
            {
                objTransactionDetails.Units = dblQuantity;
            }
            else
            {
                objTransactionDetails.Amount = dblQuantity;
            }
            GenericResponse objGenericResponse = Master.SubmitTransaction(objTransactionDetails, Master.LoginThruOdin);
            Master.SetErrorMessage(objGenericResponse.Message, objGenericResponse.Success);
        }
    }
}
