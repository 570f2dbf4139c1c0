using Caliburn.Micro;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.Models.Models;
using ZENVERO.Models.Models.Events;
#pragma warning disable CS8602

namespace ZENVERO.BusinessLogic.Services
{
  /// <summary>
  /// Selects which sink a log call targets; All sends to both.
  /// </summary>
  public enum FC1LoggerForWhat
  {
    Elastic,
    Glocal,
    All
  }

}
