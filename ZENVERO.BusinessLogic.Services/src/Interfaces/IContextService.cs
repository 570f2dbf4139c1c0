/*
 * Declares shared context: the current project, a current folder that can be set, and feature
 * flags that can be set, read and tested one by one.
 */
using ZENVERO.Models.Models;
using ZENVERO.Models.Models.Enums;

namespace ZENVERO.BusinessLogic.Services.Interfaces
{
  public interface IContextService
  {
    Project Project { get; }
    Folder CurrentFolder { get; set; }

    void SetFeatureFlags(FeatureFlagsEnum featureFlags);
    bool IsFeatureEnabled(FeatureFlagsEnum featureFlags);
    FeatureFlagsEnum FeatureFlags { get; }
  }
}
