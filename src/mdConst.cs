/*
 * Holds mutable static settings read across the program, such as the branch id that mdMain loads
 * at start and the currency and wording texts. It also holds the enumerations and a name lookup
 * for point transaction types.
 */
using System.Configuration;

namespace torvaBex
{
    /// <summary>
    /// Program-wide settings and the enumerations that the print and database code test against.
    /// </summary>
    public static class mdConst
    {
        /// <summary>
        /// Stays 0 until mdMain reads bchid from TCompany, so anything that reads it before then
        /// sees 0.
        /// </summary>
        public static int gnBchid = 0;
        public static enumModuleType gModuleType = enumModuleType.Non;
        public static enumStartUpType gStartUpType = enumStartUpType.Non;
        public static enumCustPointType gnCustPointType = enumCustPointType.WithExpired;
        public static string gszCurrencySymbol = "RM";
        public static string gszCustPointEarnWording = "Point Earned";
        public static string gszCustPointRedeemWording = "Point Redeemed";
        public static string gszRcpPrefix = "";
        /// <summary>
        /// A DateTime format of 24-hour hours and minutes, e.g. 14:05.
        /// </summary>
        public static string gszTimeFormat = "HH:mm";

        public enum enumPymType { Cash = 1 }

        public enum enumQueueNoType { Non = 0, Auto = 1 }

        public enum enumStartUpType { Non = 0, POS_Barcode = 3, POS_Rtl_PLU = 4 }

        /// <summary>
        /// As flags the values combine bitwise: DepositSelectItem | DepositNoItem is 3, and Non (0)
        /// means no module.
        /// </summary>
        [System.Flags]
        public enum enumModuleType { Non = 0, DepositSelectItem = 1, DepositNoItem = 2 }

        public enum enumTrnHdrLineType { HdrLineSales = 1, HdrLineSalesVoid = 2, HdrLineDpstRecv = 3, HdrLineDpstRefund = 5, HdrLineTopUp = 6, HdrLineCoupon = 7 }

        public enum enumTrnDtlLineType { LineCmbParent = 10, LineCmbChild = 11 }

        public enum enumSpCat { SubItem = 1 }

        public enum enumCustPointType { Non = 0, WithExpired = 1 }

        public enum enumCustPointTransType { Expired = -1, Earn = 1, Redeem = 2 }

        public static string mdGetCstPointTransType(enumCustPointTransType nType)
        {
            switch (nType)
            {
                case enumCustPointTransType.Expired: return "Expired";
                case enumCustPointTransType.Earn: return "Earn";
                case enumCustPointTransType.Redeem: return "Redeem";
                // A value with no name comes back as its number, e.g. (enumCustPointTransType)3
                // gives "3".
                default: return ((int)nType).ToString();
            }
        }

        /// <summary>The App.config connection string named torvaBex; a failed connection is
        /// reported where it is opened, so bShowErr has nothing to show here.</summary>
        public static string mdGetSQLConnectString(bool bShowErr)
        {
            ConnectionStringSettings cs = ConfigurationManager.ConnectionStrings["torvaBex"];
            // A missing entry gives an empty string rather than null.
            return cs == null ? "" : cs.ConnectionString;
        }
    }
}
