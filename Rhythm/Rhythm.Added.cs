/*
 * Declares an extension method on AppDomain that takes a path argument.
 */
using System;
using Rhythm.Modular;
namespace Rhythm
{
	public static class AppDomainExtensions
    {
        public static void AppendShadowCopyPath(this AppDomain appDomain, string path)
        {

        }
    }
}
