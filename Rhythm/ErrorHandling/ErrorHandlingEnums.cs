/*
 * Enumerations that classify exceptions by severity and status, and choose how errors are shown.
 */
namespace Rhythm.ErrorHandling
{
    public enum ExceptionSeverity
    {
        /// <summary>
        /// GetSeverity returns Error when an exception stores no severity of its own.
        /// </summary>
        Error = 0,
        Validation,
        NeitherLogErrorNorDisplay,
        NeitherLogErrorButDisplay
    }

    public enum ExceptionStatus
    {
        None = 0
    }

    public enum ErrorDisplayMode
    {
        ShowCustomErrorRemoteOnly = 0,
        ShowCustomError,
        ShowDetailError
    }

    public enum CustomErrorsMode
    {
        RemoteOnly = 0,
        On,
        Off
    }
}
