namespace Bralefen.Types
{
    using System;

    public static class CStyleDatetimeConverter
    {
        /// <summary>
        /// This equals the ticks of 1970-01-01 00:00:00, so a value of 0 converts to that date.
        /// </summary>
        private const long CStyleDatetimeMinValue = 621356256000000000;
        private const long CStyleToCShapDatetimeTickRate = 10000000;
        
        /// <summary>
        /// convert cstyle tick to cshap datetime, If you want to get tick
        /// value that represents the datetime in CST, you should call 
        /// ticks = datetimeValue.ToUniversalTime().Ticks
        /// </summary>
        public static DateTime ConvertCStyleTicksToCShapDatetime(Int32 CStyleDatetimeTick)
        {
            // Seconds are multiplied by 10,000,000 ticks per second in long arithmetic. For
            // example, 86400 converts to 1970-01-02. The DateTime Kind is left Unspecified.
            return new DateTime(CStyleDatetimeMinValue + CStyleDatetimeTick * CStyleToCShapDatetimeTickRate);
        }
        
        public static Int32 ConvertCShapDatetimeToCStyleTicks(DateTime cShapDateteim)
        {
            // The sub-second part is truncated, and the ticks are used as-is whatever the Kind.
            // Dates past the Int32 range wrap when cast.
            return (Int32)((cShapDateteim.Ticks - CStyleDatetimeMinValue) / CStyleToCShapDatetimeTickRate);
        }
    }
}
