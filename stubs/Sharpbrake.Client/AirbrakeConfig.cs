// Part of the stand-in for Sharpbrake.Client (not served here): the settings a notifier reports with.
namespace Sharpbrake.Client
{
    public class AirbrakeConfig
    {
        public string ProjectId { get; set; }

        public string ProjectKey { get; set; }

        public string Environment { get; set; }

        /// <summary>
        /// The URL notices are posted to; without it nothing is sent.
        /// </summary>
        public string Host { get; set; }
    }
}
