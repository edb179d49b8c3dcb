/*
 * Checks JsonInfozMgr's table of patch-view strings. Rows are keyed by nIdx and hold one string
 * column per language. A string is read by index, either for the current language or for a given
 * COUNTRY. The constructor gives each test a fresh data path and an empty table, then parses
 * TABLE, so every test starts from the same two rows.
 */
using System;
using System.Globalization;
using JsonInfozTemplate;
using UnityEngine;
using Xunit;

public class JsonInfozMgrTests
{
    private const string TABLE = @"[
        { ""nIdx"": 0, ""szString_ENG"": ""eng"", ""szString_GER"": ""ger"", ""szString_FRA"": ""fra"", ""szString_ESP"": ""esp"",
          ""szString_POR"": ""por"", ""szString_IND"": ""ind"", ""szString_INA"": ""ina"" },
        { ""nIdx"": 1 } ]";

    public JsonInfozMgrTests()
    {
        TestScene.NewDataPath();
        TestScene.ClearInfozTable();
        JsonInfozMgr.ParsePatchViewStringInfoz(TABLE);
    }

    [Fact]
    public void SetLang_TakesTheSavedOption_ElseTheDeviceLanguage()
    {
        CultureInfo pOld = CultureInfo.CurrentUICulture;
        try
        {
            // With no saved language option, SetLang falls back on the UI culture, and fr-FR picks
            // the FRA column.
            CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
            JsonInfozMgr.SetLang();
            Assert.Equal("fra", JsonInfozMgr.GetPatchViewStringInfoz(0));

            // A saved language option wins over the culture, which is still fr-FR here.
            PlayerPrefs.SetInt(JsonInfozMgr.OPTION_KEY_ETC_LANGUAGE, (int)COUNTRY.DE);
            JsonInfozMgr.SetLang();
            Assert.Equal("ger", JsonInfozMgr.GetPatchViewStringInfoz(0));
            // An index missing from the table gives an empty string, not an exception.
            Assert.Equal(string.Empty, JsonInfozMgr.GetPatchViewStringInfoz(9));
        }
        finally
        {
            CultureInfo.CurrentUICulture = pOld;
        }
    }

    [Theory]
    [InlineData(COUNTRY.ES, "esp"), InlineData(COUNTRY.PE, "esp"), InlineData(COUNTRY.MX, "esp")]
    [InlineData(COUNTRY.BR, "por"), InlineData(COUNTRY.PT, "por")]
    [InlineData(COUNTRY.ID, "ina"), InlineData(COUNTRY.MY, "ina")]
    [InlineData(COUNTRY.GB, "eng"), InlineData((COUNTRY)(-1), "eng")]
    public void CountriesThatShareALanguageReadOneColumn(COUNTRY eCountry, string szExpected)
    {
        Assert.Equal(szExpected, JsonInfozMgr.GetPatchViewStringInfoz(0, eCountry));
    }

    [Fact]
    public void ARepeatedIndexThrows()
    {
        // The constructor has already parsed a row with index 1, and the table keeps it, so
        // parsing another row 1 throws.
        Assert.Throws<ArgumentException>(() => JsonInfozMgr.ParsePatchViewStringInfoz(@"[ { ""nIdx"": 1 } ]"));
    }
}
