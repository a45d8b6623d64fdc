/*
 * Picks forms[0] for exactly 1 and forms[1] for every other value, including 0.
 */
namespace RazorTemplates.Samples
{
    public static class Plural
    {
        public static string Form(int value, string[] forms)
        {
            var mapping = value == 1 ? 0 : 1;

            return forms[mapping];
        }
    }
}
