using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

/// <summary>
/// Formats currency that respects culture settings.
/// </summary>
/// <remarks>Main purpose for this is to format prices for in-app purchases.</remarks>
namespace Game.Helpers
{
    public static class CurrencyFormatter
    {
        // Cache culture info for each ISO currency.
        private static readonly Dictionary<string, CultureInfo> IsoCurrenciesToACultureMap = CultureInfo.GetCultures(CultureTypes.SpecificCultures)
            .Select(c => new
            {
                cultureInfo = c,
                regionInfo = new RegionInfo(c.Name)
            })
            .GroupBy(x => x.regionInfo.ISOCurrencySymbol)
            .ToDictionary(g => g.Key, g => g.First().cultureInfo, StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Formats the price in a culture that uses the given ISO code, e.g. 1.99 with "USD" in an
        /// en-US style culture gives "$1.99".
        /// </summary>
        public static string GetCurrencyString(decimal price, string currencyCode)
        {
            return FormatCurrency(price, currencyCode);           
        }

        private static string FormatCurrency(decimal amount, string currencyCode)
        {
            // Codes are matched case-insensitively. The first culture found for a currency is
            // used, so shared currencies take that culture's symbol placement.
            if (IsoCurrenciesToACultureMap.TryGetValue(currencyCode, out var culture))
            {
                return string.Format(culture, "{0:C}", amount);
            }

            // Unknown codes fall back to two decimals with no symbol, using the current culture's
            // decimal separator.
            return amount.ToString("0.00");
        }
    }
}
