/*
 * Declares an obsolete-marked contract that begins a lifecycle for an HttpContext, returning an
 * IDisposable, and ends it.
 */
using System;
using Microsoft.AspNetCore.Http;

namespace Rhythm.Web
{
    [Obsolete]
    public interface IHttpContextLifecycle
    {
        IDisposable BeginLifecycle(HttpContext context);

        void EndLifecycle();
    }
}
