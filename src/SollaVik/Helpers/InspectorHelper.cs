/*
 * Holds one shared string constant so that callers reuse the same text.
 */
namespace SollaVik.Helpers
{
    public static class InspectorHelper
    {
        public const string DEBUG = "Debugging";
    }
}
