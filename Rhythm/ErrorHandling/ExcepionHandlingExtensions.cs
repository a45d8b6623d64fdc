using System;
using System.Text;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Rhythm.Logging;

namespace Rhythm.ErrorHandling
{
    /// <summary>
    /// Handling state carried by an exception, kept in its Data under the keys below.
    /// </summary>
    public static class ExcepionHandlingExtensions
    {
        private const string AlreadyLoggedKey = "Rhythm.ErrorHandling.AlreadyLogged";
        private const string LoggerKey = "Rhythm.ErrorHandling.Logger";
        private const string InvocationTraceKey = "Rhythm.ErrorHandling.InvocationTrace";
        private const string SeverityKey = "Rhythm.ErrorHandling.Severity";
        private const string ExceptionIdKey = "Rhythm.ErrorHandling.ExceptionId";
        private const string ModelStateKey = "Rhythm.ErrorHandling.ModelState";

        public static bool HasAlreadyLogged(this Exception exception)
        {
            return exception.Data[AlreadyLoggedKey] is bool logged && logged;
        }

        public static void MarkAsAlreadyLogged(this Exception exception)
        {
            exception.Data[AlreadyLoggedKey] = true;
        }

        /// <summary>
        /// The logger stored in the exception, or null when there is none.
        /// </summary>
        public static ILogger GetLogger(this Exception exception)
        {
            return exception.Data[LoggerKey] as ILogger;
        }

        /// <summary>
        /// The calls the exception passed through, innermost first, one a line; null if none.
        /// </summary>
        public static string GetInvocationTrace(this Exception exception)
        {
            return exception.Data[InvocationTraceKey] as string;
        }

        public static void AddInvocationTrace(this Exception exception, StringBuilder invocation)
        {
            if (invocation == null) return;
            var trace = GetInvocationTrace(exception);
            exception.Data[InvocationTraceKey] = trace == null ? invocation.ToString() : trace + "\r\n" + invocation;
        }

        /// <summary>
        /// Classes the exception as a validation error rather than a fault; returns it for chaining.
        /// </summary>
        public static T SetValidationSeverity<T>(this T exception) where T : Exception
        {
            exception.Data[SeverityKey] = ExceptionSeverity.Validation;
            return exception;
        }

        /// <summary>
        /// The stored severity; Error when none is stored.
        /// </summary>
        public static ExceptionSeverity GetSeverity(this Exception exception)
        {
            return exception.Data[SeverityKey] is ExceptionSeverity value ? value : ExceptionSeverity.Error;
        }

        /// <summary>
        /// The field errors the exception carries, or null. A ModelStateException carries its
        /// message under its key; the dictionary is stored on first call.
        /// </summary>
        public static ModelStateDictionary GetModelState(this Exception exception)
        {
            var modelState = exception.Data[ModelStateKey] as ModelStateDictionary;
            if (modelState == null && exception is ModelStateException modelStateException)
            {
                modelState = new ModelStateDictionary();
                modelState.AddModelError(modelStateException.Key ?? string.Empty, modelStateException.Message);
                exception.Data[ModelStateKey] = modelState;
            }
            return modelState;
        }

        /// <summary>
        /// What the exception's Data holds, read now: id (null until one is generated), severity,
        /// field errors and invocation trace.
        /// </summary>
        public static ExceptionInfo GetExtraInfo(this Exception exception)
        {
            return new ExceptionInfo
            {
                ExceptionId = exception.Data[ExceptionIdKey] as string,
                Severity = GetSeverity(exception),
                ModelState = GetModelState(exception),
                InvocationTrace = GetInvocationTrace(exception),
            };
        }

        /// <summary>
        /// The id stored in the exception; on first call a new one is generated and stored.
        /// </summary>
        public static string GetOrGenerateExceptionId(this Exception exception)
        {
            var id = exception.Data[ExceptionIdKey] as string;
            if (id == null)
            {
                id = Guid.NewGuid().ToString("N");
                exception.Data[ExceptionIdKey] = id;
            }
            return id;
        }
    }
}
