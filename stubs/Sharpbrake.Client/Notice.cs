// Part of the stand-in for Sharpbrake.Client (not served here): one error report.
namespace Sharpbrake.Client.Model
{
    public class Notice
    {
        public string ProjectId { get; set; }

        public string Environment { get; set; }

        public Severity Severity { get; set; }

        public string ErrorType { get; set; }

        public string Message { get; set; }

        public string StackTrace { get; set; }
    }
}
