/*
 * Shared helpers for the site: request addresses, the logged-in user's attributes, message
 * lookups, configuration values, and an in-memory copy of the MF.xml data file. CacheManager loads
 * the whole file into one DataSet in the HTTP runtime cache on first use, and GetMFMasterRows
 * returns filtered copies of its tables. GetLoggedinUser's properties other than UserId,
 * MsgManager and GenericConfigManager all read through it, so each of their properties does a
 * fresh filtered lookup on every access rather than keeping values in session.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.UI;
using FT.GenericBL;
using FT.SessionManager;

namespace FT
{
    public class Utility
    {
        public static string GetClientIpAddress(Page objPage)
        {
            // UserHostAddress is the address of the connecting peer, which is a proxy's address
            // when one sits in between.
            return objPage.Request.UserHostAddress;
        }

        public static string GetWebServerIPAddress()
        {
            // Reads the LOCAL_ADDR server variable, the server address the request arrived on; it
            // needs an active HttpContext.
            return HttpContext.Current.Request.ServerVariables["LOCAL_ADDR"];
        }
    }
}

namespace FT.UI
{
    public class BaseMaster : MasterPage
    {
        /// <summary>
        /// Resolved once, when the type is first used, from the application root: "/Files/" for a
        /// root application, "/app/Files/" under a virtual directory "/app".
        /// </summary>
        public static string FILESFolder = VirtualPathUtility.ToAbsolute("~/Files/");
    }
}

namespace FT.SessionManager
{
    public class GetLoggedinUser
    {
        public static string UserId
        {
            get
            {
                // The authenticated identity name; the other properties use it as the sUserId key
                // into the Users master.
                return HttpContext.Current.User.Identity.Name;
            }
        }

        public static string GroupId
        {
            get
            {
                return GetUserRow(UserId)["sGroupId"].ToString();
            }
        }

        public static bool OdinUser
        {
            get
            {
                // True only when nOdinUser holds exactly "1"; any other text, such as "true",
                // gives false.
                return GetUserRow(UserId)["nOdinUser"].ToString() == "1";
            }
        }

        public static string UserUniqueId
        {
            get
            {
                return GetUserRow(UserId)["sUserUniqueId"].ToString();
            }
        }

        /// <summary>The user's row of the Users master, or null when there is none</summary>
        public static DataRow GetUserRow(string strUserId)
        {
            DataTable dtUser = CacheManager.GetMFMasterRows(CacheManager.iMaster.Users, "sUserId", strUserId);
            return dtUser.Rows.Count > 0 ? dtUser.Rows[0] : null;
        }
    }
}

namespace FT.Utilities
{
    public class MsgManager
    {
        public static string GetMsgCodeValue(string strMsgCode)
        {
            // Returns sMsgValue of the first Messages row with that sMsgCode; Rows[0] needs at
            // least one match.
            return CacheManager.GetMFMasterRows(CacheManager.iMaster.Messages, "sMsgCode", strMsgCode).Rows[0]["sMsgValue"].ToString();
        }
    }

    public class ConfigManager
    {
        public static string XPLAZA_STATUS
        {
            get
            {
                // Read from appSettings on each access; null when the key is absent.
                return ConfigurationManager.AppSettings["XPLAZA_STATUS"];
            }
        }
    }
}

namespace FT.GenericBL
{
    public class GenericConfigManager
    {
        public static bool IsAdminUser
        {
            get
            {
                // Admin status comes from the nAdmin column of the current user's row; only "1"
                // counts.
                return GetLoggedinUser.GetUserRow(GetLoggedinUser.UserId)["nAdmin"].ToString() == "1";
            }
        }
    }

    public class CacheManager
    {
        /// <summary>
        /// Virtual path of the data file, used both as the cache key and, through MapPath, as the
        /// file read here and written back by SubmitTransaction.
        /// </summary>
        public const string MFDataFile = "~/App_Data/MF.xml";

        public enum iMaster
        {
            Users,
            Messages,
            MFExchangeMaster,
            SchemeMaster,
            SchemeFolios,
            AMCFolios,
            UnitHoldings,
            Orders
        }

        /// <summary>The table of that name from MF.xml, read once and kept in the cache</summary>
        public static DataTable GetMFMasterFromCache(int iMasterId, string strMasterName)
        {
            DataSet dsMF = HttpRuntime.Cache[MFDataFile] as DataSet;
            // On a miss the file is parsed anew, so the cached tables reflect whatever was last
            // written to disk.
            if (dsMF == null)
            {
                dsMF = new DataSet();
                dsMF.ReadXml(HttpContext.Current.Server.MapPath(MFDataFile));
                HttpRuntime.Cache[MFDataFile] = dsMF;
            }
            // Null when the file has no table of that name.
            return dsMF.Tables[strMasterName];
        }

        /// <summary>The rows of a master whose columns hold the values (column, value, ...), as a new table</summary>
        public static DataTable GetMFMasterRows(iMaster iMasterId, params string[] arrColumnValues)
        {
            List<string> lstFilter = new List<string>();
            // Arguments come in column/value pairs: ("sUserId", "ab'c", "sGroupId", "G1") becomes
            // "sUserId = 'ab''c' AND sGroupId = 'G1'", with quotes in values doubled. With no
            // pairs the filter is empty and every row is returned.
            for (int i = 0; i < arrColumnValues.Length; i += 2)
            {
                lstFilter.Add(arrColumnValues[i] + " = '" + arrColumnValues[i + 1].Replace("'", "''") + "'");
            }
            // The enum member's name doubles as the table name, so each iMaster value must match a
            // table in MF.xml.
            DataTable dtMaster = GetMFMasterFromCache((int)iMasterId, iMasterId.ToString());
            // Locks the shared cached table while copying; SubmitTransaction locks the same Orders
            // instance, so while both hold that cached instance a copy and a write do not overlap.
            lock (dtMaster)
            {
                // ToTable copies the matching current rows into a new table named like the master,
                // so callers can change the result without touching the cache.
                return new DataView(dtMaster, string.Join(" AND ", lstFilter.ToArray()), string.Empty, DataViewRowState.CurrentRows).ToTable(dtMaster.TableName);
            }
        }
    }
}

namespace FT.GenericBL.FTWorkflow
{
    public enum TRANSACTIONMODE
    {
        New = 1,
        Modify = 2
    }
}

namespace FT.GenericBL.Services
{
    public class GenericResponse
    {
        public bool Success { get; set; }
        public string Message { get; set; }
    }
}
