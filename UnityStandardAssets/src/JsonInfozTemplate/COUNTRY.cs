namespace JsonInfozTemplate
{
    /// <summary>
    /// The countries whose texts PatchViewStringInfoz holds. Stored as int in the saved language
    /// option.
    /// </summary>
    public enum COUNTRY
    {
        US, GB, CA, DE, RU, FR, ES, PE, MX, PL, NL, TR, BR, PT, KR, JP, TW, CN, ID, MY, TH, VN, PH,
        IT, SE, FI, HU, AE, IR
    }
}
