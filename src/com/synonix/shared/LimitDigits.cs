/*
 * Turns a number into text with at most two decimals by cutting the culture-formatted string, not
 * by rounding it. It also drops a fraction made only of zeros. Both "." and "," are checked
 * because ToString follows the current culture.
 */
using System;

namespace com.synonix.shared
{
    public class LimitDigits
    {
        public string LimitToFourDigits(float value)
        {
            return LimitStringToTwoDecimals(value.ToString());
        }

        public string LimitToFourDigits(Double value)
        {
            return LimitStringToTwoDecimals(value.ToString());
        }

        /// <summary>
        /// Finds the first "." or else ",". With two or more characters before it, a fraction of up
        /// to three zeros is cut away ("12.000" becomes "12"), and a longer "." fraction is cut to
        /// two digits ("12.3456" becomes "12.34"). With one character before it, only the "." cut
        /// applies: "1.2345" becomes "1.23" and "1.0" stays. Text with no separator is left
        /// unchanged.
        /// </summary>
        private string LimitStringToTwoDecimals(string scaledString)
        {
            int dotIndex = 0;
            if (scaledString.Contains("."))
            {
                dotIndex = scaledString.IndexOf(".");
            }
            else if (scaledString.Contains(","))
            {
                dotIndex = scaledString.IndexOf(",");
            }
            if (dotIndex > 1)
            {
                if (scaledString.EndsWith(".") || scaledString.EndsWith(".0") || scaledString.EndsWith(".00") || scaledString.EndsWith(".000")
                    || scaledString.EndsWith(",") || scaledString.EndsWith(",0") || scaledString.EndsWith(",00") || scaledString.EndsWith(",000"))
                {
                    scaledString = scaledString.Remove(dotIndex);
                }
                else if (scaledString.Contains(".") && scaledString.Length > dotIndex + 3)
                {
                    scaledString = scaledString.Remove(dotIndex + 3);
                }
            }
            else if (scaledString.Contains(".") && scaledString.Length > dotIndex + 3)
            {
                scaledString = scaledString.Remove(dotIndex + 3);
            }
            return scaledString;
        }

    }
}
