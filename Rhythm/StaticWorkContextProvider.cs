/*
 * Keeps one context in a static field, so every instance and thread reads and replaces the same
 * value. It is null until set.
 */
namespace Rhythm
{
    public class StaticWorkContextProvider : IContextProvider
    {
        private static IContext _context;

        public IContext Context
        {
            get
            {
                return _context;
            }
            set
            {
                _context = value;
            }
        }
    }
}
