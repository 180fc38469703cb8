/*
 * Drives the shared frame of the mutual fund transaction screens. It shows the chosen scheme's
 * AMC, plan, option and NAV, the folio and allocation mode, and the redeemable units with their
 * estimated value, then copies these into a TransactionDetails object on submit. Content pages
 * call the public setters, and order matters: TransactionType and the exchange selection feed the
 * scheme link, and SetSchemeBasicDetails must fill the NAV label before SetUserSchemeDetails or
 * SubmitTransaction parse a price from it. Admin users pick the client through the client id
 * search control, while other users are taken from the logged-in session. The Go button validates
 * that client, locks the search and raises btnClickedEvent to the content page.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using System.Text;

using FT;
using FTWebControl;
using FT.UI;
using FT.Utilities;


using FT.SessionManager;
using FT.GenericBL;
using FT.MutualFundBL;
using FT.GenericBL.FTWorkflow;
using FT.GenericBL.Services;

public partial class MF_MasterPages_Transactions : BaseMaster
{
    /// <summary>
    /// Filled from the first scheme row's sRTACode column in SetSchemeBasicDetails.
    /// </summary>
    private string strRTACode = string.Empty;
    /// <summary>
    /// Backing field shared by the TransactionType property; it is read by the scheme popup URL, by
    /// the SIP check for the new-folio box and by the redeemable-units calculation.
    /// </summary>
    public string strTransactionType = string.Empty;
    /// <summary>
    /// Formatted once, when the master instance is created, as two-digit day, two-digit month and
    /// four-digit year joined by hyphens.
    /// </summary>
    protected string strCurrentDate =  DateTime.Now.ToString("dd-MM-yyyy");
    /// <summary>
    /// FILESFolder comes from BaseMaster; the file name is appended as written, with its space and
    /// ampersand.
    /// </summary>
    protected string strTNCUrl = FILESFolder + "MF/Terms & Conditions.htm";
    protected string strPageTitle = string.Empty;
    protected string strLoginThruOdin = string.Empty;
    protected string strClientId = string.Empty;
    protected string strGroupId = string.Empty; 

    #region EventHandler
    /// <summary>
    /// Raised by btnGo_Click only after both the client and the product checks pass.
    /// </summary>
    public event EventHandler<EventArgs> btnClickedEvent;
    #endregion

    #region Page Methods

    protected void Page_Load(object sender, EventArgs e)
    {
        // For Admin User - display client id
        if (!IsPostBack)
        {
            // Runs only on the first request; for admin users it reveals the client id panel,
            // turns on its validator and shows the Go button, and postbacks do not reapply these
            // settings here.
            if (GenericConfigManager.IsAdminUser)
            {
                divClientId.Visible = true;
                cvClientId.Enabled = true;
                this.btnGo.Visible = true;
            }
        }
    }
  
    public void BindGroupId()
    {
        // Non-admin users have no client search, so nothing is bound for them.
        if (GenericConfigManager.IsAdminUser)
        {
            ClientIdSearchUC.BindGroupId();
        }
    }

    /// <summary>
    /// Property to get or set Transaction Type 
    /// </summary>
    public string TransactionType
    {
        get
        {
            return this.strTransactionType; 
        }
        set
        {
            this.strTransactionType = value; 
        }
    }

    /// <summary>
    /// Property to get or set Page Title 
    /// </summary>
    public string PageTitle
    {
        get
        {
            return this.strPageTitle;
        }
        set
        {
            this.strPageTitle = value;
        }
    }

    /// <summary>
    /// Property to set controls in Place Order easier controlled
    /// </summary>
    public string ClientId
    {
        get
        {
            // Passes straight through to the search control; the strClientId field is separate and
            // is set only in btnGo_Click.
            return ClientIdSearchUC.ClientId;
        }
        set
        {
            ClientIdSearchUC.ClientId = value; 
        }
    }

    /// <summary>
    /// Property to set controls in Place Order easier controlled
    /// </summary>
    public string GroupId
    {
        get
        {
            return ClientIdSearchUC.GroupId;
        }
        set
        {
            ClientIdSearchUC.GroupId = value;
        }
    }

    /// <summary>
    /// Property to return Folio number 
    /// </summary>
    public string FolioNo
    {
        get
        {
             // The getter trims the label text, while the setter stores the value as given.
             return this.lblFolioNo.Text.Trim();
        }
        set
        {
            this.lblFolioNo.Text = value; 
        }
    }

    public string ClientIdFocus
    {
        set 
        { 
            // Write-only; it forwards the value to the search control's TextFocus.
            ClientIdSearchUC.TextFocus = value; 
        }
    }

    public string ExchangeCode
    {
        get
        {
            // The value comes from the list bound by BindExchange; setting a value that is not
            // among the bound items is rejected by the DropDownList.
            return this.ddlExchange.SelectedValue; 
        }
        set
        {
            this.ddlExchange.SelectedValue = value; 
        }
    }

    public string LoginThruOdin
    {
        get
        {
            return this.strLoginThruOdin; 
        }    
    }

    public bool EnabledClientId
    {
        set
        {
            // The search control and the Go button are switched together; btnGo_Click sets this to
            // false to lock the client after a successful check.
            ClientIdSearchUC.Enabled = value;
            btnGo.Enabled = value;
        }
    }
    #endregion

    #region Private members

    /// <summary>
    /// To Set AMC, Scheme Details
    /// </summary>
    /// <param name="dsSchemeDetails"></param>
    public void SetSchemeBasicDetails(DataSet dsSchemeDetails)
    {
        // Only the first row of the first table is used; a null set, or one with no tables or
        // rows, leaves every label unchanged.
        if (dsSchemeDetails != null && dsSchemeDetails.Tables.Count > 0 && dsSchemeDetails.Tables[0].Rows.Count > 0)
        {
            DataRow drSchemeDetails = dsSchemeDetails.Tables[0].Rows[0];
            this.lblAMCName.Text = drSchemeDetails["sAMCName"].ToString();
            this.hlkSchemeName.Text = drSchemeDetails["sSchemeName"].ToString();
            // For example, scheme code 101, type SIP and exchange 1 give
            // ../MF/frmViewScheme.aspx?SC=101&Type=SIP&EC=1.
            string strSchemeDetailsURL = "../MF/frmViewScheme.aspx?SC=" + drSchemeDetails["nSchemeCode"].ToString() + "&Type=" + strTransactionType + "&EC=" + ExchangeCode; 
            this.hlkSchemeName.Attributes.Add("onclick", "javascript:return PopUpVS('" + strSchemeDetailsURL + "','" + this.Session.SessionID + "')");
            // The href itself goes nowhere; the onclick script opens the scheme view and is given
            // the session id.
            this.hlkSchemeName.NavigateUrl = "#";
            this.hlkSchemeName.CssClass = "lnkTxt";
            this.hlkSchemeName.Target = "_blank";
            this.hlkSchemeName.Visible = true;
            this.lblPlan.Text = drSchemeDetails["sPlanName"].ToString();
            this.lblOption.Text = drSchemeDetails["sOptionName"].ToString(); 
            // The label keeps the form "<nav> as on <date>", and other methods parse the text
            // before the first space back into a number; for example, "24.5 as on ..." yields
            // 24.5.
            if (!string.IsNullOrEmpty(drSchemeDetails["sNAV"].ToString()))
            {
                this.lblNAV.Text = drSchemeDetails["sNAV"].ToString() + " as on " + drSchemeDetails["dtNAVDate"].ToString();
            }
            strRTACode = drSchemeDetails["sRTACode"].ToString(); 
        }
    }

    public void BindExchange()
    {
        // Allowed exchanges come from the cached exchange master, filtered by the admin flag;
        // SubmitTransaction later converts the selected value with Convert.ToInt32.
        DataTable dtExchange = MFManager.GetAllowedExchange(CacheManager.GetMFMasterFromCache((int)CacheManager.iMaster.MFExchangeMaster, "MFExchangeMaster"), string.Empty, GenericConfigManager.IsAdminUser);
        ddlExchange.DataSource = dtExchange; 
        ddlExchange.DataTextField = "sExchangeName";
        ddlExchange.DataValueField = "nExchangeCode";
        ddlExchange.DataBind();
    } 

    public void SetOrderDetails(string strAllocationMode, string strFolioNo)
    {
        // Mode "D" only selects the allocation mode; any other mode writes the folio label and
        // leaves the dropdown selection as it is.
        if (strAllocationMode == "D")
        {
            ddlAllocationMode.SelectedValue = strAllocationMode; 
        }
        else
        {
            this.lblFolioNo.Text = strFolioNo;
        }
    }
    
    public void SetUserSchemeDetails(DataSet dsUserSchemeDetails, string strTransactionMode, TransactionDetails objTransactionDetails)
    { 
        // Tables are read by fixed position: table 2 holds the folio and transaction mode, table 6
        // holds the closure flag, and tables 4 and 5 hold the holdings data.
        if (dsUserSchemeDetails != null && dsUserSchemeDetails.Tables.Count > 0)
        {
            string strFolioNo = string.Empty;
            string strAllocationMode = string.Empty; 
            string strFolioSchemeClosure = string.Empty;

            if (dsUserSchemeDetails.Tables[2].Rows.Count > 0)
            {
                DataRow drScheme = dsUserSchemeDetails.Tables[2].Rows[0];
                strFolioNo = drScheme["sClientAccountNo"].ToString().Trim();
                strAllocationMode = drScheme["sTransactionMode"].ToString().Trim();
            }

            if (dsUserSchemeDetails.Tables[6].Rows.Count > 0)
            {
                 strFolioSchemeClosure = dsUserSchemeDetails.Tables[6].Rows[0]["sMandateFolioNo"].ToString();
            }

            // The new-folio box is made visible only for SIP; for other types it keeps its markup
            // default.
            if (strTransactionType == "SIP") 
            {
                chkNewFolio.Visible = true;
            } 
            
            // "N" enables the box and ticks it when there is no existing folio, while "Y" ticks it
            // without enabling it; any other value changes nothing.
            if(strFolioSchemeClosure == "N")
            {
                chkNewFolio.Enabled = true; 
                if (strFolioNo.Trim().Length == 0)
                {
                    chkNewFolio.Checked = true; 
                }
            }

            if(strFolioSchemeClosure == "Y")
            {
                if (strFolioNo.Trim().Length == 0)
                {
                    chkNewFolio.Checked = true;
                }
            }

            // In modify mode the saved transaction, not the dataset, supplies the folio and
            // allocation mode; an empty saved folio forces a new folio with the folio fields
            // disabled, and the allocation mode is locked.
            if (strTransactionMode == ((int)TRANSACTIONMODE.Modify).ToString()) 
            {
                if (objTransactionDetails.FolioNo.Length == 0)
                {
                    chkNewFolio.Checked = true;
                    EnblDsblNewFolioFields(false);
                }
                SetOrderDetails(objTransactionDetails.AllocationMode, objTransactionDetails.FolioNo);
                ddlAllocationMode.Enabled = false;
            }
            else
            {
                SetOrderDetails(strAllocationMode, strFolioNo);
                // SetOrderDetails skips the folio label in mode "D", so it is set here for every
                // mode.
                this.lblFolioNo.Text = strFolioNo;
            } 

            // Holdings are computed only when the set has more than five tables.
            if (dsUserSchemeDetails.Tables.Count> 5)
            {
                SetUserUnitHoldings(dsUserSchemeDetails.Tables[4], dsUserSchemeDetails.Tables[5], strTransactionMode, objTransactionDetails);
            } 
        }
    }

    /// <summary>
    /// Only the first-row folio and allocation mode of table 0 reach the page, through
    /// SetOrderDetails; the result is always true.
    /// </summary>
    public bool SetUserAMCTransactionDetails(string strUserId, string strGroupId, DataSet dsUserAMCTransactionDetails, string strTransactionMode, TransactionDetails objTransactionDetails)
    {
        bool bFlag = true;
        if (dsUserAMCTransactionDetails != null && dsUserAMCTransactionDetails.Tables.Count > 0)
        {
            string strFolioNo = string.Empty;
            string strAccountNo = string.Empty;
            string strBankId = string.Empty;
            string strHoldingMode = string.Empty;
            string strAllocationMode = string.Empty;

            if (dsUserAMCTransactionDetails.Tables[0].Rows.Count > 0)
            {
                DataRow drScheme = dsUserAMCTransactionDetails.Tables[0].Rows[0];
                strFolioNo = drScheme["sFolioNo"].ToString().Trim();
                strAccountNo = drScheme["sAccountNo"].ToString().Trim();
                strBankId = drScheme["sBankId"].ToString().Trim();
                strAllocationMode = drScheme["sAllocationMode"].ToString().Trim();
            }

            if (dsUserAMCTransactionDetails.Tables[2].Rows.Count > 0)
            {
                DataRow drHolding = dsUserAMCTransactionDetails.Tables[2].Rows[0];
                strHoldingMode = drHolding["sHoldingMode"].ToString();
            }
            
            if (strTransactionMode == ((int)TRANSACTIONMODE.Modify).ToString()) 
            {
                SetOrderDetails(objTransactionDetails.AllocationMode, objTransactionDetails.FolioNo);
                ddlAllocationMode.Enabled = false;
            }
            else
            {
                SetOrderDetails(strAllocationMode, strFolioNo);
            }
        }
        return bFlag;
    }

    public double GetRedeemUnits()
    {
        double dblTotalUnits = 0;
        // The label holds a four-decimal figure written by SetUserUnitHoldings; empty or
        // unparsable text gives 0.
        double.TryParse(this.lblCurrentUnitHolding.Text, out dblTotalUnits);
        return dblTotalUnits;
    }

    private void SetUserUnitHoldings(DataTable dtUnitHoldings, DataTable dtTransactionDetails, string strTransactionMode, TransactionDetails objTransactionDetails)
    {
        string strTransactionSeqNo = string.Empty;
        double dblTotalUnitHoldings = 0;
        double dblLatestNAV = 0; 
        double dblTotalEstimatedValue = 0; 

        // In modify mode the transaction's sequence number is passed to the holdings calculation;
        // otherwise an empty string is passed.
        if (strTransactionMode == ((int)TRANSACTIONMODE.Modify).ToString())
        {
            strTransactionSeqNo = objTransactionDetails.TransactionSeqNo;
        }

        if (this.lblNAV.Text.Trim() != string.Empty)
        {
            // The number before the first space of the NAV label is rounded to 4 decimals; if
            // parsing fails the NAV stays 0, and the value then shows 0.00.
            if (double.TryParse(this.lblNAV.Text.Substring(0, this.lblNAV.Text.IndexOf(" ")), out dblLatestNAV))
            {
                dblLatestNAV = Math.Round(dblLatestNAV, 4);
            }
        }
       
        dblTotalUnitHoldings = FolioDetails.GetRedeemableUnits(dtUnitHoldings, dtTransactionDetails, strTransactionType, strTransactionSeqNo, strTransactionMode);
        // For example, NAV 24.5 and 10.1234 units give 248.0233, shown as 248.02, while the units
        // show as 10.1234.
        dblTotalEstimatedValue = Math.Round(dblLatestNAV * dblTotalUnitHoldings, 2);

        this.lblCurrentUnitHolding.Text = Math.Round(dblTotalUnitHoldings, 4).ToString("0.0000");
        this.lblHoldingValue.Text = dblTotalEstimatedValue.ToString("0.00");
    }

    /// <summary>
    /// An admin's chosen client must pass the client check and then the check for product 2, and
    /// each failure shows a modal and returns false; a non-admin always returns true using the
    /// session user.
    /// </summary>
    public bool OnSubmit()
    {
        string strUserId = string.Empty;
        string strGroupId = string.Empty;
        string strRMID = string.Empty;
        bool bFlag = true;

        // For Admin User - 
        if (GenericConfigManager.IsAdminUser)
        {
            strUserId = ClientIdSearchUC.ClientId;
            strGroupId = ClientIdSearchUC.GroupId;

            if (!ClientIdSearchUC.ValidateClientId(strUserId, strGroupId))
            {
                this.SetErrorMessage(MsgManager.GetMsgCodeValue("WA287"), false);
                bFlag = false;
            }
            else
            {
                if (!ClientIdSearchUC.ValidateProductAllowed(strUserId, strGroupId, 2))
                {
                    this.SetErrorMessage(MsgManager.GetMsgCodeValue("WA291"), false);
                    bFlag = false;
                }
                else
                {
                    // The bool becomes Int16 1 or 0 and is stored as the string "1" or "0", which
                    // the LoginThruOdin property exposes.
                    this.strLoginThruOdin = Convert.ToInt16(ClientIdSearchUC.IsOdinUser(strUserId, strGroupId)).ToString(); 
                }
            }
        }
        else
        {
            strUserId = FT.SessionManager.GetLoggedinUser.UserId;
            strGroupId = FT.SessionManager.GetLoggedinUser.GroupId; 
            this.strLoginThruOdin = Convert.ToInt16(FT.SessionManager.GetLoggedinUser.OdinUser).ToString();
        }
        return bFlag;
    }
    
    /// <summary>
    /// To prepare the list of messages for display
    /// </summary>
    /// <param name="lstMessages"></param>
    private string PrepareDisplayMessage(List<string> lstMessages)
    {
        // Each message gets a "<br/><li>" prefix and no closing tag; an empty list gives an empty
        // string.
        StringBuilder sbDisplayMessage = new StringBuilder(); 

        foreach (string strMessage in lstMessages)
        {
            sbDisplayMessage.Append("<br/><li>");
            sbDisplayMessage.Append(strMessage);     
        }
        return sbDisplayMessage.ToString(); 
    }
    
    public GenericResponse SubmitTransaction(TransactionDetails objTransactionDetails, string strOEUIMode)
    {
        string strUserId = string.Empty;
        string strGroupId = string.Empty;
        string strAdminWAUserId = string.Empty;

        // An admin submits for the client in the search control and records their own unique id as
        // AdminWAUserId; a non-admin submits as the session user with an empty admin id.
        if (GenericConfigManager.IsAdminUser)
        {
            strUserId = ClientIdSearchUC.ClientId;
            strGroupId = ClientIdSearchUC.GroupId;
            strAdminWAUserId = FT.SessionManager.GetLoggedinUser.UserUniqueId;
        }
        else
        {
            strUserId = FT.SessionManager.GetLoggedinUser.UserId;
            strGroupId = FT.SessionManager.GetLoggedinUser.GroupId;
        } 

        objTransactionDetails.OEUIMode = strOEUIMode.Trim(); 
        objTransactionDetails.UserId = strUserId.Trim();
        objTransactionDetails.GroupId = strGroupId.Trim(); 
        objTransactionDetails.AdminWAUserId = strAdminWAUserId.Trim(); 

        // POST ORDERDETAILS
        objTransactionDetails.ExchangeCode = Convert.ToInt32(ddlExchange.SelectedValue);

        double dblPrice = 0;
        // The price uses the same NAV parse as the holdings; an empty label leaves it at 0.
        if (!string.IsNullOrEmpty(this.lblNAV.Text.Trim()))
        {
            double.TryParse(this.lblNAV.Text.Substring(0, this.lblNAV.Text.IndexOf(" ")), out dblPrice);
        }
        objTransactionDetails.Price = dblPrice;

        objTransactionDetails.AllocationMode = ddlAllocationMode.SelectedValue.Trim();
        // In mode "D" the folio number on the object is left as the caller set it; otherwise a
        // ticked new-folio box sends an empty folio and an unticked one sends the label text.
        if (ddlAllocationMode.SelectedValue != "D")
        {
            if (chkNewFolio.Checked)
            {
                objTransactionDetails.FolioNo = string.Empty;
            }
            else
            {
                objTransactionDetails.FolioNo = lblFolioNo.Text.Trim();
            }
        }
        objTransactionDetails.ClientIPAddress = FT.Utility.GetClientIpAddress(this.Page);
        objTransactionDetails.ServerIPAddress = FT.Utility.GetWebServerIPAddress(); 
        // The configured XPLAZA_STATUS value goes along with the details, and the manager's
        // response is returned unchanged.
        return MFManager.SubmitTransaction(objTransactionDetails, ConfigManager.XPLAZA_STATUS);
    }

    /// <summary>
    /// To Set Error Message in Modal popup 
    ///  Param 1 :  Message 
    ///  Param 2 :  bSuccess - true(If Success) / false(If Unseccessful)
    /// </summary>
    /// <param name="strMessage"></param>
    public void SetErrorMessage(string strMessage, bool bSuccess)
    {
        // The block is registered under the key "Error" for this type, so a second registration
        // with the same key in one request is ignored; bSuccess is passed to the script as 1 or 0.
        ScriptManager.RegisterClientScriptBlock(this.Page, this.GetType(), "Error", "showModalPopup('Place Order', '" + strMessage + "',window, false,'" + Convert.ToSByte(bSuccess) + "')", true);
    }

    #endregion

    protected void btnGo_Click(object sender, EventArgs e)
    {
        //To Validate Entered ClienTID and Group 
        strClientId = ClientIdSearchUC.ClientId;
        strGroupId = ClientIdSearchUC.GroupId;
        // These are the same two checks as in OnSubmit; on a failure the modal is shown and the
        // handler stops, so the search stays editable.
        if (!ClientIdSearchUC.ValidateClientId(strClientId, strGroupId))
        {
            this.SetErrorMessage(MsgManager.GetMsgCodeValue("WA287"), false); return;
        }

        //To Validate Product Subscription
        strGroupId = ClientIdSearchUC.GroupId;
        if (!ClientIdSearchUC.ValidateProductAllowed(strClientId, strGroupId, 2))
        {
            this.SetErrorMessage(MsgManager.GetMsgCodeValue("WA291"), false); return;
        }

        // Locks the search and the Go button, then hands the original sender and arguments to the
        // content page's handler.
        EnabledClientId = false;
        btnClickedEvent(sender, e);
    }

    protected void chkNewFolio_CheckedChanged(object sender, EventArgs e)
    {
        // A ticked box disables the folio, unit holding and holding value labels, and an unticked
        // box enables them again.
        if (chkNewFolio.Checked)
        {
            EnblDsblNewFolioFields(false);
        }
        else
        {
            EnblDsblNewFolioFields(true);
        }
    }

    /// <summary>
    /// To Enable or Disable Folio, Unit Holding, Holding Value - Coz for new folio it has to be disabled 
    /// </summary>
    private void EnblDsblNewFolioFields(bool bFlag)
    {
        // Only the Enabled state changes and the texts remain; SubmitTransaction decides the folio
        // from the checkbox, not from these labels.
        lblFolioNo.Enabled = bFlag;
        lblHoldingValue.Enabled = bFlag;
        lblCurrentUnitHolding.Enabled = bFlag;
    }
}
