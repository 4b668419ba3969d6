/*
 * Defines a single public int paging constant, with no state or methods.
 */
namespace Bralefen.Protocols
{
    public class FinanceProtocol
    {
        /// <summary>
        ///  一页最多7条
        /// </summary>
        public const int PAGE_ITEM_MAX = 7;  
    }
}
