// Stand-in for the ArabicSupport library's ArabicFixer: letter shaping would outgrow its one
// caller, so the text comes back unchanged.
namespace ArabicSupport
{
    public static class ArabicFixer
    {
        public static string Fix(string str, bool showTashkeel, bool useHinduNumbers) => str;
    }
}
