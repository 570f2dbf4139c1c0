/*
 * Declares the logging contract: initialise and terminate the logger, and open, end or abort a
 * unit of work with optional organisation, project and user ids. It also writes information,
 * warnings and errors to a chosen sink and sends asynchronously.
 */
using System;
using System.Threading.Tasks;

namespace ZENVERO.BusinessLogic.Services.Interfaces
{
  public interface IFC1Logger
  {
    void Initialize(string appliVersion = "");

    void Terminate();

    string Begin(string name = "", string orgaId = "", string projectId = "", string userId = "");

    void End();

    void Abort();

    void Information(FC1LoggerForWhat forWhat, string message, params string[] properties);

    void Warning(FC1LoggerForWhat forWhat, string message, params string[] properties);

    void Error(FC1LoggerForWhat forWhat, Exception ex, string message = "", params string[] properties);

    Task SendTo();

    bool IsInProgress();
  }
}
