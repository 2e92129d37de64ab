// Stand-in for I2 Localization's ScriptLocalization (namespace I2.Loc): a term's text in the
// current language, read from the terms file through LocalizationManager.
namespace I2.Loc
{
    public static class ScriptLocalization
    {
        public static string Get(string Term)
        {
            return LocalizationManager.GetTranslation(Term);
        }
    }
}
