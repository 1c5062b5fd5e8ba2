/*
 * Checks three services reached through GameBootstrap from the game's starting state:
 * MoneyFormatter's grouping and parsing, Localization's key lookup, and PrefsStore's persistence
 * through PlayerPrefs. Grouping and parsing follow Localization.CurrentLanguage. Assertions before
 * a switch to DefaultLanguage see the starting language, and those after it see the default.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class BootstrapTests : PlayerTest
    {
        [Fact]
        public void MoneyIsFormattedInTheGameLanguageAndParsedBack()
        {
            Assert.Equal("1.234.567", MoneyFormatter.FormatInteger(1234567));
            Assert.Equal("1,5 M", MoneyFormatter.FormatShortSpaced(1500000));
            Assert.Equal("0", MoneyFormatter.FormatInteger(0));
            // Grouping follows the language. The same 1234567 is written with commas instead of
            // dots once the default language is current.
            GameBootstrap.Localization.CurrentLanguage = GameBootstrap.Localization.DefaultLanguage;
            Assert.Equal("1,234,567", MoneyFormatter.FormatInteger(1234567));
            // Parsing accepts a comma or a dot as the decimal mark and scales by the suffix: 1,5
            // with Tr gives 1500000, and 2.5 with N gives 2500.
            Assert.Equal(1500000, MoneyFormatter.ParseAmount("1,5Tr"));
            Assert.Equal(2500, MoneyFormatter.ParseAmount("2.5N"));
        }

        [Fact]
        public void AKeyIsTranslatedInBothLanguagesAndAMissingKeyShowsItself()
        {
            string vn = GameBootstrap.Localization.Translate("gold");
            GameBootstrap.Localization.CurrentLanguage = GameBootstrap.Localization.DefaultLanguage;
            string en = GameBootstrap.Localization.Translate("gold");
            Assert.False(string.IsNullOrEmpty(vn));
            Assert.NotEqual(vn, en);
            // In the default language, an unknown key comes back as the key itself with "-en"
            // appended.
            Assert.Equal("no_such_key-en", GameBootstrap.Localization.Translate("no_such_key"));
        }

        [Fact]
        public void APlayerPrefIsReadBackAfterARestart()
        {
            GameBootstrap.PrefsStore.PlayerName = "alice01";
            GameBootstrap.PrefsStore.ChipBalance = 25000;
            // Reload plays the part of a restart. The later LoadAll calls refresh PrefsStore's
            // values from what PlayerPrefs then holds.
            PlayerPrefs.Reload();
            GameBootstrap.PrefsStore.PlayerName = "";
            PlayerPrefs.Reload();
            Assert.Equal("", GameBootstrap.PrefsStore.PlayerName);

            GameBootstrap.PrefsStore.PlayerName = "alice01";
            PlayerPrefs.Reload();
            GameBootstrap.PrefsStore.LoadAll();
            Assert.Equal("alice01", GameBootstrap.PrefsStore.PlayerName);
            Assert.Equal(25000, GameBootstrap.PrefsStore.ChipBalance);

            // A balance past a float's whole numbers reads back exactly, and a password is not kept.
            GameBootstrap.PrefsStore.GoldBalance = 123456789;
            GameBootstrap.PrefsStore.Password = "secret12";
            PlayerPrefs.Reload();
            GameBootstrap.PrefsStore.LoadAll();
            Assert.Equal(123456789, GameBootstrap.PrefsStore.GoldBalance);
            Assert.False(PlayerPrefs.HasKey(PreferenceKeys.PasswordKey));

            // A value written straight to PlayerPrefs under the store's key is picked up by the
            // next LoadAll.
            PlayerPrefs.SetInt(PreferenceKeys.LevelPercentKey, 40);
            GameBootstrap.PrefsStore.LoadAll();
            Assert.Equal(40, GameBootstrap.PrefsStore.LevelPercent);
        }
    }
}
