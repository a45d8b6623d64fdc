/*
 * Declares application-level handlers with the (sender, EventArgs) signature: start, end and
 * error, plus the begin, post-authenticate and end stages of each request.
 */
using System;

namespace Rhythm.Web
{
    public interface IRhythmHttpApplication
    {
        void Application_BeginRequest(object sender, EventArgs e);

        void Application_End(object sender, EventArgs e);

        void Application_EndRequest(object sender, EventArgs e);

        void Application_Error(object sender, EventArgs e);

        void Application_PostAuthenticateRequest(object sender, EventArgs e);

        void Application_Start(object sender, EventArgs e);
    }
}
