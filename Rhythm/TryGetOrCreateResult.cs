/*
 * Named bool constants: Exists is true, and Created keeps the default false.
 */
namespace Rhythm
{
    public class TryGetOrCreateResult
    {
        public static readonly bool Exists = true;
        public static readonly bool Created;
    }
}
