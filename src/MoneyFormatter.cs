/*
 * Turns currency amounts into display strings and back. Full amounts go through FormatInteger,
 * which picks vi-VN or en-US number formatting from the current game language. Abbreviated amounts
 * divide down to thousands, millions or billions, format the quotient with FormatDecimal and
 * append a per-language suffix. ParseAmount turns grouped or abbreviated text back into a long.
 */
using UnityEngine;
using System;
using System.Globalization;
using System.Collections.Generic;

    public class MoneyFormatter
    {

        /// <summary>
        /// Appended as it is, unlike the translated words used by FormatWithGold and
        /// FormatWithSilver, and stripped by ParseAmount before parsing.
        /// </summary>
        public static readonly string GoldSuffix = "Gold";

        /// <summary>
        /// Groups thousands and keeps at most two decimals; with no zero placeholders, a value of
        /// zero formats to an empty string.
        /// </summary>
        private static readonly string NumberPattern = "#,###.##";

        private static readonly string VietnameseCulture = "vi-VN";
        private static readonly string EnglishCulture = "en-US";

        /// <summary>
        /// Indexed by magnitude: 1 for thousands, 2 for millions, 3 for billions. Only the two
        /// listed languages are keys, so any other current language makes a lookup throw
        /// KeyNotFoundException.
        /// </summary>
        private static Dictionary<string, string[]> SpacedSuffixes = new Dictionary<string, string[]>()
        {
            {GameBootstrap.Localization.FallbackLanguage, new string[]{string.Empty,      " K", " M", " B"}},
            {GameBootstrap.Localization.DefaultLanguage, new string[]{string.Empty,      " K", " M", " B"}}
        };

        private static Dictionary<string, string[]> CompactSuffixes = new Dictionary<string, string[]>()
        {
            {GameBootstrap.Localization.FallbackLanguage, new string[]{string.Empty,      "K", "M", "B"}},
            {GameBootstrap.Localization.DefaultLanguage, new string[]{string.Empty,      "K", "M", "B"}}
        };

        public static string FormatInteger(long amount)
        {
            CultureInfo currentCulture = CultureInfo.GetCultureInfo(GetCultureName(GameBootstrap.Localization.CurrentLanguage));
            string formatted = amount.ToString(NumberPattern, currentCulture.NumberFormat);
            // Catches the empty result the pattern gives for zero, so 0 prints as 0. For 1234567
            // the result is 1,234,567 under en-US and 1.234.567 under vi-VN.
            return (formatted == null || formatted.Length == 0 ? "0" : formatted);
        }

        public static string FormatPlain(long amount)
        {
            return FormatInteger(amount);
        }

        public static string FormatWithGoldSuffix(long amount)
        {
            return FormatInteger(amount) + " " + GoldSuffix;
        }

        public static string FormatWithSilver(long amount)
        {
            return FormatInteger(amount) + " " + GameBootstrap.Localization.Translate("silver");
        }

        public static string FormatWithGold(long amount)
        {
            return FormatInteger(amount) + " " + GameBootstrap.Localization.Translate("gold");
        }

        private static string FormatDecimal(float amount)
        {
            // Takes 0.005 off when the third decimal is 5 or more, so the two-decimal pattern cuts
            // rather than rounds up. For 1.2357, amount*1000 rounds to 1236, 1236 % 10 is 6,
            // amount becomes 1.2307 and prints as 1.23 instead of 1.24.
            if(System.Convert.ToInt64(amount*1000) % 10 >= 5)
            {
                amount-=0.005f;
            }
            CultureInfo currentCulture = CultureInfo.GetCultureInfo(GetCultureName(GameBootstrap.Localization.CurrentLanguage));
            string formatted = amount.ToString(NumberPattern, currentCulture.NumberFormat);
            return (formatted == null || formatted.Length == 0 ? "0" : formatted);
        }

        public static string FormatAbbreviated(long amount)
        {
            // Below 1000 the number is concatenated without culture grouping or suffix, so 999
            // gives 999 and negative amounts also land here.
            if (amount < 1000)
                return "" + amount + string.Empty;
            else if (amount < 1000000)
                return FormatDecimal((float)amount / 1000) + CompactSuffixes[GameBootstrap.Localization.CurrentLanguage][1];
            else if (amount < 1000000000)
                return FormatDecimal(amount / 1000 / 1000f) + CompactSuffixes[GameBootstrap.Localization.CurrentLanguage][2];
            else
                return FormatDecimal(amount / 1000000 / 1000f) + CompactSuffixes[GameBootstrap.Localization.CurrentLanguage][3];
        }

        public static string FormatAbbreviatedWithGold(long amount)
        {
            // Uses the spaced short form, so 1500 becomes 1.5 K Gold.
            return FormatShortSpaced(amount) + " " + GoldSuffix;
        }

        public static string FormatAbbreviatedWithSilver(long amount)
        {
            return FormatShortSpaced(amount) + " " + GameBootstrap.Localization.Translate("silver");
        }

        public static string FormatAbbreviatedWithLocalizedGold(long amount)
        {
            return FormatShortSpaced(amount) + " " + GameBootstrap.Localization.Translate("gold");
        }

        public static string FormatShortSpaced(long amount)
        {
            if (amount < 1000)
                return "" + amount + string.Empty;
            else if (amount < 1000000)
                return FormatDecimal((float)amount / 1000) + SpacedSuffixes[GameBootstrap.Localization.CurrentLanguage][1];
            else if (amount < 1000000000)
                return FormatDecimal(amount / 1000 / 1000f) + SpacedSuffixes[GameBootstrap.Localization.CurrentLanguage][2];
            else
                return FormatDecimal(amount / 1000000 / 1000f) + SpacedSuffixes[GameBootstrap.Localization.CurrentLanguage][3];
        }

        /// <summary>
        /// Accepts grouped numbers or text ending in N, Tr or Ty for thousands, millions and
        /// billions. Text that is still not a number after separators and spaces are removed makes
        /// long.Parse throw FormatException.
        /// </summary>
        public static long ParseAmount(string amount)
        {
            string integerPart = "";
            string fractionPart = "";
            amount = amount.Replace(GoldSuffix, "");
            // Each comma or period overwrites the split, so only the last separator decides
            // integerPart and fractionPart; the fraction keeps the suffix letters.
            for (int i = 0; i < amount.Length; i++)
            {
                if (amount[i].ToString() == ",")
                {
                    integerPart = amount.Substring(0, i);
                    fractionPart = amount.Substring(i + 1);
                    fractionPart = fractionPart.Replace(" ", "");
                }
                else if (amount[i].ToString() == ".")
                {
                    integerPart = amount.Substring(0, i);
                    fractionPart = amount.Substring(i + 1);
                    fractionPart = fractionPart.Replace(" ", "");
                }
            }
            // With separators and spaces removed, a plain grouped value such as 1.234.567 parses
            // to 1234567; the split is only used for suffixed input.
            amount = amount.Replace(",", "");
            amount = amount.Replace(".", "");
            amount = amount.Replace(" ", "");
            if (amount.EndsWith("N"))
            {
                if (integerPart != "" && fractionPart != "")
                {
                    // The exponent is the count of fraction digits, leaving out the one-letter
                    // suffix. For 1,5N the fraction is 5N, the divisor is 10, and the result is
                    // 1*1000 + 5*(1000/10) = 1500.
                    double exponent = double.Parse((fractionPart.Length - 1).ToString());
                    long divisor = long.Parse(Math.Pow(10, exponent).ToString());
                    return long.Parse(integerPart) * 1000 + long.Parse(fractionPart.Substring(0, fractionPart.Length - 1)) * (1000 / divisor);
                }
                else
                {
                    // Without a separator the digits before the suffix are scaled directly, so 20N
                    // gives 20000.
                    return long.Parse(amount.Substring(0, amount.Length - 1)) * 1000;
                }
            }
            else if (amount.EndsWith("Tr"))
            {
                if (integerPart != "" && fractionPart != "")
                {
                    // Two suffix letters are left out here. For 2.25Tr the fraction is 25Tr, the
                    // divisor is 100, and the result is 2*1000000 + 25*10000 = 2250000.
                    double exponent = double.Parse((fractionPart.Length - 2).ToString());
                    long divisor = long.Parse(Math.Pow(10, exponent).ToString());
                    return long.Parse(integerPart) * 1000000 + long.Parse(fractionPart.Substring(0, fractionPart.Length - 2)) * (1000000 / divisor);
                }
                else
                {
                    return long.Parse(amount.Substring(0, amount.Length - 2)) * 1000000;
                }
            }
            else if (amount.EndsWith("Ty"))
            {
                if (integerPart != "" && fractionPart != "")
                {
                    double exponent = double.Parse((fractionPart.Length - 2).ToString());
                    long divisor = long.Parse(Math.Pow(10, exponent).ToString());
                    return long.Parse(integerPart) * 1000000000 + long.Parse(fractionPart.Substring(0, fractionPart.Length - 2)) * (1000000000 / divisor);
                }
                else
                {
                    return long.Parse(amount.Substring(0, amount.Length - 2)) * 1000000000;
                }
            }
            else
                return long.Parse(amount);
        }

        public static string FormatGrouped(long amount)
        {
            // Zero is returned directly. It uses the thread culture, not the game
            // language.
            if (amount == 0)
                return "0";
            return amount.ToString("#,0");
        }

        /// <summary>
        /// Only the fallback language maps to vi-VN; every other language, the default one
        /// included, formats as en-US.
        /// </summary>
        private static string GetCultureName(string currentLanguage)
        {
            if (currentLanguage.Equals(GameBootstrap.Localization.FallbackLanguage))
            {
                return VietnameseCulture;
            }
            return EnglishCulture;
        }
    }
