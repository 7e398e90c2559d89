using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
namespace WelmeTia.Utilities
{
    public static class StringTools
    {
        /// <summary>
        /// The culture used when no culture is given. Defaults to the current culture of the system.
        /// </summary>
        public static CultureInfo CurrentAppCultureInfo { get; set; } = System.Globalization.CultureInfo.CurrentCulture;
        /// <summary>
        /// Static Variables defining different cultures.
        /// </summary>
        public static readonly CultureInfo CultureEn_CA = CultureInfo.CreateSpecificCulture("en-CA");
        
        public static bool Validate26002700SerialNumber(string sn)
        {
            // SN is a positive integer
          return sn is { } && sn.All(c => char.IsDigit(c)) &&  int.TryParse(sn, out int snValue) && snValue>0 && snValue<=65535; 
        }

        public static double StringToDouble(string input, CultureInfo? cultureInfo = null)
        //https://social.msdn.microsoft.com/Forums/vstudio/en-US/ff10befa-b934-484b-9129-122927e4cb6a/understanding-the-formatprovider-in-various-net-api
        {
            //https://stackoverflow.com/questions/4543142/what-does-system-globalization-cultureinfo-currentculture-actually-mean
            if (cultureInfo == null) cultureInfo = CurrentAppCultureInfo;
            // Input that cannot be parsed gives NaN rather than 0, so callers test with
            // double.IsNaN. NumberStyles.Float allows a sign, a decimal point and an exponent, but
            // no thousands separators.
            if (!double.TryParse(input, NumberStyles.Float, cultureInfo, out double output))
            {
                output = double.NaN;
            }
            return output;
        }

        public static bool TryParseDoubleWithOrWithoutCulture(
             this string input,
             out double outValue)
        {
            bool returnBool = true;
            // The invariant culture is tried first, so "1.5" reads as 1.5 even on a comma-decimal
            // system. A string valid in both cultures always takes the invariant meaning.
            if (!double.TryParse(input, NumberStyles.Float, CultureInfo.InvariantCulture, out outValue)
                    && !double.TryParse(input, NumberStyles.Float, CultureInfo.CurrentCulture, out outValue))
            {
                returnBool = false;
            }
            return returnBool;
        }

        /// <summary>
        /// Parses the string as an int. Returns 0 when it cannot be parsed.
        /// </summary>
        public static int StringToInt32(string str)
        {

            // A parse failure also gives 0, so 0 cannot be told apart from invalid input.
            if (int.TryParse(str, out int value))
            {
                return value;
            }
            else return 0;
        }

        /// <summary>
        /// Decodes the bytes into a string with the default encoding.
        /// Returns an empty string for null or empty input.
        /// </summary>
        /// <param name="byteArray">The bytes to decode.</param>
        /// <param name="removeCRLF">Removes the carriage returns and line feeds from the output.</param>
        public static string ByteArrayToString(byte[] byteArray, bool removeCRLF = true)
        {
            try
            {
                if (byteArray == null || byteArray.Length == 0) { return string.Empty; }
                if (removeCRLF)
                {
                    // Encoding.Default is UTF-8 on .NET Core and later. Removing CR and LF joins
                    // lines without adding a space.
                    return Encoding.Default.GetString(byteArray).Replace("\r", "").Replace("\n", "");
                }
                else return Encoding.Default.GetString(byteArray);
            }

            catch (DecoderFallbackException ex) { DebugTools.HandleException(ex); }
            catch (ArgumentNullException ex) { DebugTools.HandleException(ex); }
            catch (ArgumentException ex) { DebugTools.HandleException(ex); }

            // After a caught decoding error the result is null, not empty, unlike the empty-input
            // case.
            return null;
        }

        public static string ByteArrayToHexString(byte[] byteArray, string separator = "")
        {
            // BitConverter writes uppercase pairs split by '-', which is then replaced: {0x0A,
            // 0xFF} with " " gives "0A FF".
            return byteArray == null ? null : BitConverter.ToString(byteArray).Replace("-", separator);
        }

        /// <summary>
        /// Convert from strings into a ASC byte.
        /// The char is strictly transitted to ASC character set.
        /// </summary>
        public static byte StringToAscByte(string str)
        {
            // Only the first character is converted; a non-ASCII character becomes '?' (63) under
            // the ASCII encoder's replacement fallback.
            return str == null || str.Length <= 0 ? (byte)0 : Encoding.ASCII.GetBytes(str)[0];
        }

        public static byte[] StringToAscBytes(string str)
        {
            // Empty or null input gives null, not an empty array.
            return str == null || str.Length <= 0 ? null : Encoding.ASCII.GetBytes(str);
        }
        public static byte[] StringToBytes(string str)
        {
            return str == null || str.Length <= 0 ? null : Encoding.Default.GetBytes(str);
        }

        public static bool StringToDateTime(string format, string input, out DateTime dt)
        {
            // The format must match exactly under the invariant culture; with DateTimeStyles.None
            // surrounding whitespace fails.
            return DateTime.TryParseExact(input, format, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dt);
        }
        /// <summary>
        /// Formats the double with the given number of decimal places in the given culture,
        /// or in CurrentAppCultureInfo when no culture is given. NaN returns errorOutput.
        /// </summary>
        public static string DoubleToString(double input, int precision = 3, string errorOutput = "N/A", CultureInfo cultureInfo = null)
        {
            // NaN.Equals(NaN) is true, so NaN is caught here, whereas input == double.NaN would
            // always be false.
            if (input.Equals(double.NaN)) { return errorOutput; }
            if (cultureInfo == null) cultureInfo = CurrentAppCultureInfo;
            return (input).ToString("F" + precision.ToString(), cultureInfo);
        }

        public static CultureInfo CurrentSystemCultureInfo => CultureInfo.CurrentCulture;

        public static string IntToString(int input)
        {
            return input.ToString("D");
        }

        /// <summary>
        /// Convert a string into a boolean.
        /// Null, "0" and "false" (case insensitive, trimmed) give false; everything else gives true.
        /// </summary>
        public static bool StringToBoolean(this string str)
        {
            // Any other text, including "no", an empty string or whitespace, gives true.
            if (str == null || str.ToLowerInvariant().Trim() == "0" || str.ToLowerInvariant().Trim() == "false")
            {
                return false;
            }
            else { return true; }
        }
        public static byte[] StringToByteArray(string str)
        {
            if (str == null) return null;
            try
            {
                return Encoding.UTF8.GetBytes(str);
            }
            catch (EncoderFallbackException ex)
            {
                DebugTools.HandleExceptionWithExtraMessage($"An EncoderFallbackException has been thrown at " +
                $" public static byte[] StringToByteArray(string str): {Environment.NewLine}", ex);
            }
            catch (ArgumentNullException ex)
            {
                DebugTools.HandleException(ex);
            }

            return null;
        }

        /// <summary>
        /// Returns a string array containing all number in the input string.
        /// https://stackoverflow.com/questions/3335079/get-all-the-numbers-a-string 30+ type of algorithms mentioned.
        /// </summary>
        public static string[] GetAllNumbersFromString(string strInput)
        {
            try
            {
                // Each run of digits is one match, so "a12b3" gives {"12", "3"}. Signs and decimal
                // points split numbers: "-1.5" gives {"1", "5"}. Null input gives null.
                var matches = Regex.Matches(strInput, @"(\d+)");
                string[] numbers = null;
                numbers = new string[matches.Count];
                for (int i = matches.Count, j = 0; j < i; j++)
                {
                    numbers[j] = matches[j].Value;
                }
                return numbers;
            }
            catch (ArgumentNullException ex) { DebugTools.HandleException(ex); }
            catch (ArgumentException ex) { DebugTools.HandleException(ex); }
            return null;
        }


        public static string GenerateLogStringMillisecond(string info)
        {
            return new StringBuilder().Append(SystemTools.LogNowDateTimeMillisecond_DTS()).Append(" - ").Append(info).ToString();
        }

        /// <summary>
        /// Null input throws here, because Where is called on null.
        /// </summary>
        public static string OnlyKeepNumberAndLetter(this string input) =>
            new string(input.Where(c => char.IsLetterOrDigit(c)).ToArray());

        public static string OnlyPrintable(this string input) => //https://stackoverflow.com/a/6198879/255589
            new string(input.Where(c => !char.IsControl(c)).ToArray());

        /// <summary>
        /// Returns the invariant culture.
        /// https://learn.microsoft.com/en-us/dotnet/standard/globalization-localization/
        /// </summary>
        public static CultureInfo GetInvariantCulture()
        {
            return CultureInfo.InvariantCulture;
        }



    }
}
