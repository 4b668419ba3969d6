/*
 * Holds the four numeric version parts and fixed product text as constants. The dotted version
 * string is an instance field, so reading it needs a ProductionVersion object. It joins the parts
 * as major.minor.build.revision, giving 1.9.16.54.
 */
namespace Bralefen.Types
{
    public class ProductionVersion
    {
        public const uint   BRALEFEN_VERSION_MAJOR = 1;                                                      
        public const uint   BRALEFEN_VERSION_MINOR = 9;                                                        
        public const uint   BRALEFEN_VERSION_BUILD = 16;                                                        
        public const uint   BRALEFEN_VERSION_REVISION = 54;


        public readonly string BRALEFEN_VERSION_PRODUCT_VERSION_STRING = string.Format("{0}.{1}.{2}.{3}", BRALEFEN_VERSION_MAJOR, BRALEFEN_VERSION_MINOR, BRALEFEN_VERSION_BUILD, BRALEFEN_VERSION_REVISION);
        public const string BRALEFEN_VERSION_COMPANY_NAME  = "Northwind Play Studio";                 // 公司
        public const string BRALEFEN_VERSION_LEGAL_COPYRIGHT = "(c) NPS 2008 - 2013, All rights reserved.";// 法權
        public const string BRALEFEN_VERSION_PRODUCT_NAME = "GameTower 2";                                  // 產品名稱

    }
}
