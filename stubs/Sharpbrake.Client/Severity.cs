// Part of the stand-in for Sharpbrake.Client (not served here).
namespace Sharpbrake.Client.Model
{
    public enum Severity
    {
        Debug,
        Info,
        Notice,
        Warning,
        Error,
        Critical
    }
}
