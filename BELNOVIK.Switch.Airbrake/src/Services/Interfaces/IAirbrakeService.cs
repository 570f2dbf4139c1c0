/*
 * Contract for reporting exceptions with a severity, switching reporting on or off, and rewriting
 * outgoing notices through filter functions.
 */
using Sharpbrake.Client.Model;
using System;
using System.Threading.Tasks;

namespace BELNOVIK.Switch.Airbrake.Services.Interfaces
{
    public interface IAirbrakeService
    {
        bool Active { get; }

        Task Notify(Severity severity, Exception exception);

        void SetActive(bool active);

        void UpdateNotice(Func<Notice, Notice> func);
    }
}
