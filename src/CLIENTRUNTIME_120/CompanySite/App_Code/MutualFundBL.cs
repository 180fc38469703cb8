/*
 * Business layer over the cached MF.xml masters: it assembles DataSets of scheme, folio, holding
 * and order rows for the order pages, maps an Orders row to and from TransactionDetails by
 * reflection, filters exchanges by admin rights, and adds or updates orders. Reads go through
 * CacheManager.GetMFMasterRows and get copies. SubmitTransaction instead edits the cached Orders
 * table itself under a lock and then writes the whole data set back to the file, so later reads of
 * Orders see the change.
 */
using System;
using System.Data;
using System.Reflection;
using System.Web;
using FT.GenericBL;
using FT.GenericBL.Services;

namespace FT.MutualFundBL
{
    /// <summary>
    /// Property names double as Orders column names: GetTransactionDetails and SubmitTransaction
    /// copy every public property to or from the column of the same name, so a new property needs a
    /// matching column.
    /// </summary>
    public class TransactionDetails
    {
        /// <summary>
        /// An empty TransactionSeqNo marks a new order; SubmitTransaction then assigns the next
        /// number.
        /// </summary>
        public string TransactionSeqNo { get; set; } = string.Empty;
        public string UserId { get; set; }
        public string GroupId { get; set; }
        public string AdminWAUserId { get; set; }
        public string SchemeCode { get; set; }
        public string TransactionType { get; set; }
        public double Amount { get; set; }
        public double Units { get; set; }
        public int ExchangeCode { get; set; }
        public double Price { get; set; }
        public string AllocationMode { get; set; }
        public string FolioNo { get; set; } = string.Empty;
        public string ClientIPAddress { get; set; }
        public string ServerIPAddress { get; set; }
        public string OEUIMode { get; set; }
    }

    public class FolioDetails
    {
        /// <summary>Units held less the units of the client's orders in the scheme, except the order being modified</summary>
        public static double GetRedeemableUnits(DataTable dtUnitHoldings, DataTable dtTransactionDetails, string strTransactionType, string strTransactionSeqNo, string strTransactionMode)
        {
            // Example: holdings of 100 and 50 units with orders 1 (30 units) and 2 (20 units);
            // modifying order 2 gives 150 - 30 = 120, while a new order with an empty sequence
            // number gives 150 - 50 = 100. Every order row is subtracted whatever its type.
            double dblUnits = 0;
            foreach (DataRow drHolding in dtUnitHoldings.Rows)
            {
                dblUnits += Convert.ToDouble(drHolding["nUnits"]);
            }
            foreach (DataRow drOrder in dtTransactionDetails.Rows)
            {
                // Skips the order being edited so its own units are not counted against it.
                if (drOrder["TransactionSeqNo"].ToString() != strTransactionSeqNo)
                {
                    dblUnits -= Convert.ToDouble(drOrder["Units"]);
                }
            }
            return dblUnits;
        }
    }

    public class MFManager
    {
        public static DataSet GetSchemeDetails(string strSchemeCode)
        {
            DataSet dsSchemeDetails = new DataSet();
            // Table 0 holds the SchemeMaster rows for the code; callers read the scheme from it.
            dsSchemeDetails.Tables.Add(CacheManager.GetMFMasterRows(CacheManager.iMaster.SchemeMaster, "nSchemeCode", strSchemeCode));
            return dsSchemeDetails;
        }

        /// <summary>Table 2 the client's folio in the scheme, 4 the unit holdings, 5 the client's orders in the scheme, 6 the scheme</summary>
        public static DataSet GetUserSchemeDetails(string strUserId, string strGroupId, string strSchemeCode)
        {
            DataSet dsUserSchemeDetails = new DataSet();
            // Unnamed empty tables fill positions 0, 1 and 3 so callers can address the real
            // tables by index; removing one shifts every later index, and the order page reads
            // Tables[2] and Tables[6].
            dsUserSchemeDetails.Tables.Add();
            dsUserSchemeDetails.Tables.Add();
            dsUserSchemeDetails.Tables.Add(CacheManager.GetMFMasterRows(CacheManager.iMaster.SchemeFolios, "sUserId", strUserId, "nSchemeCode", strSchemeCode));
            dsUserSchemeDetails.Tables.Add();
            dsUserSchemeDetails.Tables.Add(CacheManager.GetMFMasterRows(CacheManager.iMaster.UnitHoldings, "sUserId", strUserId, "nSchemeCode", strSchemeCode));
            // Orders columns carry no s/n prefixes, matching the TransactionDetails property
            // names.
            dsUserSchemeDetails.Tables.Add(CacheManager.GetMFMasterRows(CacheManager.iMaster.Orders, "UserId", strUserId, "GroupId", strGroupId, "SchemeCode", strSchemeCode));
            dsUserSchemeDetails.Tables.Add(CacheManager.GetMFMasterRows(CacheManager.iMaster.SchemeMaster, "nSchemeCode", strSchemeCode));
            return dsUserSchemeDetails;
        }

        public static DataSet GetUserAMCTransactionDetails(string strUserId, string strGroupId, string strAMCCode)
        {
            DataSet dsUserAMCTransactionDetails = new DataSet();
            // Table 0 is the client's folios with this AMC code, table 1 an empty placeholder,
            // table 2 the client's Users row for that group.
            dsUserAMCTransactionDetails.Tables.Add(CacheManager.GetMFMasterRows(CacheManager.iMaster.AMCFolios, "sUserId", strUserId, "sAMCCode", strAMCCode));
            dsUserAMCTransactionDetails.Tables.Add();
            dsUserAMCTransactionDetails.Tables.Add(CacheManager.GetMFMasterRows(CacheManager.iMaster.Users, "sUserId", strUserId, "sGroupId", strGroupId));
            return dsUserAMCTransactionDetails;
        }

        public static TransactionDetails GetTransactionDetails(string strTransactionSeqNo)
        {
            // Takes the first Orders row with that sequence number; there must be one.
            DataRow drOrder = CacheManager.GetMFMasterRows(CacheManager.iMaster.Orders, "TransactionSeqNo", strTransactionSeqNo).Rows[0];
            TransactionDetails objTransactionDetails = new TransactionDetails();
            foreach (PropertyInfo objProperty in typeof(TransactionDetails).GetProperties())
            {
                // Each column value is converted to the property's type, e.g. the text "2500" to
                // the double Amount; a property without a matching column fails here.
                objProperty.SetValue(objTransactionDetails, Convert.ChangeType(drOrder[objProperty.Name], objProperty.PropertyType), null);
            }
            return objTransactionDetails;
        }

        public static DataTable GetAllowedExchange(DataTable dtExchange, string strExchangeCode, bool bAdminUser)
        {
            // Non-admins see only exchanges whose nAdminOnly is "0"; admins start from no filter.
            // With code "3" a non-admin gets "nAdminOnly = '0' AND nExchangeCode = '3'" and an
            // admin just "nExchangeCode = '3'"; with no code an admin gets every row.
            string strFilter = bAdminUser ? string.Empty : "nAdminOnly = '0'";
            if (!string.IsNullOrEmpty(strExchangeCode))
            {
                strFilter += (bAdminUser ? string.Empty : " AND ") + "nExchangeCode = '" + strExchangeCode + "'";
            }
            return new DataView(dtExchange, strFilter, string.Empty, DataViewRowState.CurrentRows).ToTable();
        }

        /// <summary>Adds the order, or updates the one TransactionSeqNo names, and writes MF.xml back</summary>
        public static GenericResponse SubmitTransaction(TransactionDetails objTransactionDetails, string strXPlazaStatus)
        {
            // Success stays false unless the order is stored.
            GenericResponse objGenericResponse = new GenericResponse();
            bool bRedemption = objTransactionDetails.TransactionType == "R";
            // The redemption type "R" is checked on Units, every other type on Amount; the negated
            // comparison also rejects NaN, since NaN > 0 is false.
            if (!((bRedemption ? objTransactionDetails.Units : objTransactionDetails.Amount) > 0))
            {
                objGenericResponse.Message = "Please enter " + (bRedemption ? "units" : "an amount") + " above zero.";
                return objGenericResponse;
            }

            // The cached table itself, not a copy, so edits are visible to later reads without
            // reloading.
            DataTable dtOrders = CacheManager.GetMFMasterFromCache((int)CacheManager.iMaster.Orders, "Orders");
            // The lock covers numbering, row edits and the file write, and matches the lock
            // GetMFMasterRows takes when copying Orders.
            lock (dtOrders)
            {
                DataRow drOrder;
                if (objTransactionDetails.TransactionSeqNo.Length == 0)
                {
                    // The next number is the row count plus one: with 4 rows the new order gets
                    // "5". It is written back to the caller's object, and the reply message uses
                    // it.
                    objTransactionDetails.TransactionSeqNo = (dtOrders.Rows.Count + 1).ToString();
                    drOrder = dtOrders.Rows.Add();
                }
                else
                {
                    // Modify path: edits the first row carrying this sequence number in place.
                    drOrder = dtOrders.Select("TransactionSeqNo = '" + objTransactionDetails.TransactionSeqNo + "'")[0];
                }
                foreach (PropertyInfo objProperty in typeof(TransactionDetails).GetProperties())
                {
                    // Copies every property into its same-named column, TransactionSeqNo included,
                    // so a new row receives its number here.
                    drOrder[objProperty.Name] = objProperty.GetValue(objTransactionDetails, null);
                }
                // Status is set from the caller's value on both new and modified orders.
                drOrder["Status"] = strXPlazaStatus;
                // Writes the entire data set, every master, back to MF.xml so the change survives
                // a reload of the cache.
                dtOrders.DataSet.WriteXml(HttpContext.Current.Server.MapPath(CacheManager.MFDataFile));
            }

            objGenericResponse.Success = true;
            objGenericResponse.Message = "Order " + objTransactionDetails.TransactionSeqNo + " is placed.";
            return objGenericResponse;
        }
    }
}
