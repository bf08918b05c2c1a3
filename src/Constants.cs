/*
 * Holds HTML tag names as internal string constants, nested in a static class so they are reached
 * as Constants.HtmlTags.
 */
namespace MVCEHS
{
    internal static class Constants
    {
        internal static class HtmlTags
        {
            internal const string Html      = "HTML";
            internal const string Header    = "HEADER";
            internal const string Body      = "Body";
            internal const string P         = "P";
            internal const string Title     = "TITLE";
        }
    }

}
