/*
 * Sends exceptions with a severity through the injected notifier, but only while an on/off switch
 * is on; callers can also attach functions that rewrite outgoing notices.
 */
using BELNOVIK.Switch.Airbrake.Services.Interfaces;
using Sharpbrake.Client;
using Sharpbrake.Client.Model;
using System;
using System.Threading.Tasks;

namespace BELNOVIK.Switch.Airbrake.Services
{
    public class AirbrakeService : IAirbrakeService
    {
        private readonly AirbrakeNotifier _airbrakeNotifier;

        public AirbrakeService(AirbrakeNotifier airbrakeNotifier)
        {
            _airbrakeNotifier = airbrakeNotifier;
        }

        public async Task Notify(Severity severity, Exception exception)
        {
            // Active is false until SetActive(true) is called, so a new instance drops every
            // notice.
            if (Active)
            {
                // Failures while building or sending the notice are swallowed, so Notify never
                // throws to its caller.
                try
                {
                    await _airbrakeNotifier.NotifyAsync(_airbrakeNotifier.BuildNotice(severity, exception));
                }
                catch { }
            }
        }

        public void UpdateNotice(Func<Notice, Notice> func)
        {
            // Each call adds another filter to the shared singleton notifier, so it affects later
            // notices from every user of this service.
            _airbrakeNotifier.AddFilter(func);
        }

        public bool Active { get; private set; }

        public void SetActive(bool active)
        {
            Active = active;
        }
    }
}
