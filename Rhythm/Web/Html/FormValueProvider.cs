/*
 * Base type for form value sources; each subclass names its kind through the Type string, such as
 * "select".
 */
using Microsoft.Extensions.Primitives;
using Rhythm;
using Rhythm.Data.Linq;
using System;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using Newtonsoft.Json;

namespace Rhythm.Web.Html
{
    [DebuggerDisplay("Type = {Type}")]
    public abstract class FormValueProvider
    {
        public abstract string Type { get; }
    }
}
