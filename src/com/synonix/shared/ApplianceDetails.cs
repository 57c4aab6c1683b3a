/*
 * Descriptive fields for one appliance; averagePower may be absent, while a missing purchaseYear
 * reads as 0.
 */
namespace com.synonix.shared
{
    public class ApplianceDetails
    {
        public long applianceId;
        public string customLabel;
        public ApplianceCategory category;
        public string location;
        public string brand;
        public string model;
        public int purchaseYear;
        public int? averagePower;
        public string efficiencyClass;
    }
}
