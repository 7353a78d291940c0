/*
 * Day-first date patterns that the date extension methods use for formatting and parsing.
 */
namespace Chronos
{
    public static class Helpers
    {
      public static string DateTimeFormat = "dd.MM.yyyy HH:mm:ss";
      public static string DateFormat = "dd.MM.yyyy";
    }
}
