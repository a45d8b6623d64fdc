/*
 * Wraps a System.AppDomain with a settable base directory and id, and keeps one static current
 * instance.
 */
using System;
using System.Collections.Concurrent;

namespace Rhythm
{
    public class AppDomainEx
    {
        public static AppDomainEx CurrentDomain { get; set; }

        public string BaseDirectory { get; set; }
        public int Id { get; set; }
        public AppDomain AppDomain { get; set; }

        public static void InitCurrentDomain()
        {
        }

        public void SetData(string name, object data)
        {
            // Needs the AppDomain property set first, because the call goes straight through to
            // it.
            AppDomain.SetData(name, data);
        }
    }
}
