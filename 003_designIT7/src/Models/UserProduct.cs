/*
 * Pairs a product display name with a flag for whether it is used.
 */
namespace designIT7.Models
{
    public class UserProduct
    {
        public string DisplayName { get; set; }

        public bool Use { get; set; }

        public UserProduct(string thename, bool use)
        {
            DisplayName = thename;
            Use = use;
        }
    }
}
