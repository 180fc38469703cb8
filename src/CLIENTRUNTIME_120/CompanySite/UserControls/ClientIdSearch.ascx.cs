/*
 * Client picker with a client id box and a group dropdown. Its checks filter the cached Users
 * master by both user id and group id through GetClient, so a client id counts only within the
 * chosen group.
 */
using System;
using System.Data;
using System.Web.UI;
using FT.GenericBL;

namespace FTWebControl
{
    public partial class ClientIdSearch : UserControl
    {
        public string ClientId
        {
            get
            {
                return txtClientId.Text.Trim();
            }
            set
            {
                txtClientId.Text = value;
            }
        }

        public string GroupId
        {
            get
            {
                return ddlGroupId.SelectedValue;
            }
            set
            {
                ddlGroupId.SelectedValue = value;
            }
        }

        public bool Enabled
        {
            set
            {
                txtClientId.Enabled = value;
                ddlGroupId.Enabled = value;
            }
        }

        public string TextFocus
        {
            set
            {
                // Only the value "Y" moves focus to the client id box; any other value does
                // nothing.
                if (value == "Y")
                {
                    txtClientId.Focus();
                }
            }
        }

        public void BindGroupId()
        {
            // ToTable(true, ...) keeps distinct values, so each group id appears once in the
            // dropdown.
            ddlGroupId.DataSource = CacheManager.GetMFMasterFromCache((int)CacheManager.iMaster.Users, "Users").DefaultView.ToTable(true, "sGroupId");
            ddlGroupId.DataTextField = "sGroupId";
            ddlGroupId.DataValueField = "sGroupId";
            ddlGroupId.DataBind();
        }

        public bool ValidateClientId(string strClientId, string strGroupId)
        {
            return GetClient(strClientId, strGroupId).Rows.Count > 0;
        }

        public bool ValidateProductAllowed(string strClientId, string strGroupId, int iProduct)
        {
            DataTable dtClient = GetClient(strClientId, strGroupId);
            // sProducts is a comma-separated list matched by exact text: with "1,12" product 12 is
            // allowed and 2 is not, and with "1, 2" the entry " 2" does not match 2.
            return dtClient.Rows.Count > 0 && Array.IndexOf(dtClient.Rows[0]["sProducts"].ToString().Split(','), iProduct.ToString()) >= 0;
        }

        public bool IsOdinUser(string strClientId, string strGroupId)
        {
            DataTable dtClient = GetClient(strClientId, strGroupId);
            // False both for an unknown client and for any nOdinUser other than "1".
            return dtClient.Rows.Count > 0 && dtClient.Rows[0]["nOdinUser"].ToString() == "1";
        }

        private DataTable GetClient(string strClientId, string strGroupId)
        {
            return CacheManager.GetMFMasterRows(CacheManager.iMaster.Users, "sUserId", strClientId, "sGroupId", strGroupId);
        }
    }
}
