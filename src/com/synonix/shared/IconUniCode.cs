using System.Collections.Generic;

namespace com.synonix.shared
{
    public class IconUniCode
    {
        /// <summary>
        /// Must be assigned before any DefaultUserGroup icon getter runs, because those getters
        /// index it directly.
        /// </summary>
        public static Dictionary<string, string> ApplianceIconCodes { get; set; }

    }
}
