// Part of the stand-in for Sharpbrake.Client (not served here): builds notices from exceptions and
// posts them as JSON to the host the config names; the real error-report service is not rebuilt.
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using Sharpbrake.Client.Model;

namespace Sharpbrake.Client
{
    public class AirbrakeNotifier
    {
        private readonly AirbrakeConfig _config;
        private readonly HttpMessageHandler _handler;
        private readonly List<Func<Notice, Notice>> _filters = new List<Func<Notice, Notice>>();

        public AirbrakeNotifier(AirbrakeConfig config, HttpMessageHandler handler = null)
        {
            _config = config;
            _handler = handler;
        }

        public Notice BuildNotice(Severity severity, Exception exception)
        {
            return new Notice
            {
                ProjectId = _config.ProjectId,
                Environment = _config.Environment,
                Severity = severity,
                ErrorType = exception?.GetType().FullName,
                Message = exception?.Message,
                StackTrace = exception?.StackTrace
            };
        }

        public void AddFilter(Func<Notice, Notice> filter)
        {
            _filters.Add(filter);
        }

        /// <summary>
        /// Runs the filters (a filter returning null drops the notice), then posts it to the host.
        /// </summary>
        public async Task<HttpResponseMessage> NotifyAsync(Notice notice)
        {
            foreach (var filter in _filters)
            {
                notice = notice == null ? null : filter(notice);
            }

            if (notice == null || string.IsNullOrEmpty(_config.Host))
            {
                return null;
            }

            using var client = _handler == null ? new HttpClient() : new HttpClient(_handler, false);
            var content = new StringContent(JsonSerializer.Serialize(notice), Encoding.UTF8, "application/json");
            if (!string.IsNullOrEmpty(_config.ProjectKey))
            {
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _config.ProjectKey);
            }

            return await client.PostAsync(_config.Host, content);
        }
    }
}
