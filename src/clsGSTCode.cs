namespace torvaBex
{
    /// <summary>One tax code of a document with its sign and the amounts gathered for it.</summary>
    public class clsGSTCode
    {
        public string szCode = "";
        public string szSign = "";
        public decimal decPercent;
        public decimal decGSTAmt;
        public decimal decLineAmt;
    }
}
