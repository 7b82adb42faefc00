/*
 * Holds a product object alongside a separate name string.
 */
using solsaFen;

namespace designIT7.CustomControls
{
    public class UserProducts
    {
        public calsavikCS_Product Product { get; set; }
        public string ProductName { get; set; }
    }
}
