using System;
using System.Web.UI;
using FT.MutualFundBL;

public partial class MF_frmViewScheme : Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Binds the details view to the SchemeMaster rows for the SC query value on every request,
        // postbacks included.
        dvSchemeDetails.DataSource = MFManager.GetSchemeDetails(Request.QueryString["SC"]).Tables[0];
        dvSchemeDetails.DataBind();
    }
}
