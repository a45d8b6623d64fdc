/*
 * A no-op IDisposable for places that need a disposable.
 */
using System;

namespace Rhythm
{
    public class EmptyDisposable : IDisposable
    {
        public void Dispose()
        {
            
        }
    }
}
