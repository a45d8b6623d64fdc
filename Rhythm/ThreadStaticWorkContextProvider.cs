/*
 * Holds one context per thread. The getter creates a WorkContext on a thread's first read, and the
 * setter replaces the context only for the calling thread.
 */
using System;

namespace Rhythm
{
    public class ThreadStaticWorkContextProvider : IContextProvider
    {
        [ThreadStatic]
        private static IContext _context;

        public IContext Context
        {
            get
            {
                IContext context = _context;
                if (context == null)
                {
                    WorkContext context2 = WorkContext.Create();
                    context = context2;
                    // Stored so later reads on this thread get the same context. Setting null
                    // makes the next read create a new one.
                    _context = context2;
                }
                return context;
            }
            set
            {
                _context = value;
            }
        }
    }
}
