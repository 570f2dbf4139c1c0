using Caliburn.Micro;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.Models.Models;
#pragma warning disable CS8602

namespace ZENVERO.BusinessLogic.Services
{
  /// <summary>
  /// Selects which sink a log call targets; All sends to both. The members after All name the
  /// caller's area and reach no sink.
  /// </summary>
  public enum FC1LoggerForWhat
  {
    Elastic,
    Glocal,
    All,
    ACAD,
    Acad,
    Business,
    CadProcessing,
    Client,
    Communication,
    DbAccess,
    Default,
    Error,
    FC1Business,
    General,
    HIDDEN,
    Internal,
    NONE,
    None,
    NotSpecificForProject,
    Nothing,
    SendToServer,
    SendToTaltetro,
    UI,
    ZONE
  }

}
