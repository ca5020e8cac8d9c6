/*
 * Stand-in for the outside library GarmeVan (GarmeVan.Logic.ConstantValues): the two regex patterns
 * CsdnBlogGather removes from an article title.
 */
namespace GarmeVan.Logic
{
    public static class ConstantValues
    {
        // blank runs: two or more whitespace characters
        public const string ReEmpty = @"\s{2,}";
        // empty <br> runs: <br>, <br/>, <br /> with the blanks around them
        public const string ReBrEmpty = @"(?i)(\s*<br\s*/?>\s*)+";
    }
}
