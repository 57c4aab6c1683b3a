/*
 * Wraps one category string so it can nest in appliance details.
 */
namespace com.synonix.shared
{
    public class ApplianceCategory
    {
        public string category;

        public ApplianceCategory(string category)
        {
            this.category = category;
        }
    }
}
