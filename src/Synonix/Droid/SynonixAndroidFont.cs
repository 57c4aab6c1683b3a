/*
 * Icon set backed by a single font file. Icon keys map to unicode strings through
 * IconUniCode.ApplianceIconCodes, and attribute indexes map through AttrMap.
 */
using Android.Content;
using Android.Content.Res;
using Android.Util;

using com.synonix.shared;
using System.Collections.Generic;


namespace Synonix.Droid
{
    public class SynonixAndroidFont : IIconSet
    {
        public const string SynonixFontPath = "synonix-jalmefen.ttf";

        private readonly static Dictionary<int,string> AttrMap = new Dictionary<int,string>();

        /// <summary>
        /// Both lookups use the dictionary indexer, so an unknown key throws KeyNotFoundException.
        /// </summary>
        public string UnicodeForKey (string key) {
            return IconUniCode.ApplianceIconCodes [key];
        }

        public string IconCodeForAttrIndex(int index)
        {
            return AttrMap[index];
        }

        public string FontPath 
        {
            get { return SynonixFontPath; }
        }
    }
}
