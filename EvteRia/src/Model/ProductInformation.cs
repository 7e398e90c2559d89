using System;
using System.Text;
using EvteRia.Utilities;

namespace EvteRia.Model
{
    /// <summary>
    /// A class to help create text for displaying product information.
    /// </summary>
    public static class ProductInformation
    {
        /// <summary>
        /// Get the current product information string to put in the about dialog or copy right message
        /// </summary>
        /// <returns></returns>
        private static string GetProductInformation()
        {
            var returnString = new StringBuilder();

            returnString.Append(ProductName);
            returnString.Append(' ');
            returnString.AppendLine(AppVersion.ToString());
            returnString.Append(CopyrightInformation);

            return returnString.ToString();
        }

        /// <summary>
        /// Name of the current product
        /// </summary>
        public static string ProductName { get; } = AppTools.AppNameForDisplay;

        /// <summary>
        /// Version of the current product.
        /// </summary>
        public static Version AppVersion { get; } = AppTools.CurrentAppVersion;

        /// <summary>
        /// Copyright inforamtion of the current product
        /// </summary>
        public static string CopyrightInformation { get; } = AppTools.CopyrightInformation;

        /// <summary>
        /// Product information string for displaying in the about dialog or copy right message
        /// </summary>
        public static string ProductInformationString { get; } = GetProductInformation();
    }
}
