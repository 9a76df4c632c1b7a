// Stand-in for I2 Localization: a term is its own translation, and the current language is kept.
namespace I2.Loc
{
    public static class ScriptLocalization
    {
        public static string Get(string term) => term;
    }

    public static class LocalizationManager
    {
        public static string CurrentLanguage = "English";
    }
}
