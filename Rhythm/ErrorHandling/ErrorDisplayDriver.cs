namespace Rhythm.ErrorHandling
{
    public interface IErrorDisplayResult
    {
        string ContentType { get; set; }

        int HttpStatusCode { get; set; }

        void ExecuteResult(ErrorDisplayContext context);
    }

    public interface IErrorDisplayDriver
    {
    }

    /// <summary>
    /// The error display driver created and registered at start.
    /// </summary>
    public class ErrorDisplayDriver : IErrorDisplayDriver
    {
        public static ErrorDisplayDriver Instance { get; set; }
    }
}
