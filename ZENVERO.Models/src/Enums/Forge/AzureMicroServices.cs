namespace ZENVERO.Models.Enums.Forge
{
  /// <summary>
  /// Names of the micro-service endpoints, used through nameof as keys of
  /// IPluginContextService.GetApiEndPoint.
  /// </summary>
  public enum AzureMicroServices
  {
    apiSendToForge,
  }
}
