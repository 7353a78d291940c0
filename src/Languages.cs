/*
 * Lists the eight app languages by two-letter code. SettingsViewModel builds one row per member.
 */
namespace Chronos
{
    public enum Languages
    {
        fr,
        de,
        it,
        es,
        en,
        hr,
        pt,
        sq
    }
}
