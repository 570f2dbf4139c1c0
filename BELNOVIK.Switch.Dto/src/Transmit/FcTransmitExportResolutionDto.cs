/*
 * Export resolution choice; Standard is value 0 and so the default.
 */
namespace BELNOVIK.Switch.Dto.Transmit;

public enum FcTransmitExportResolutionDto
{
   Standard,
   HighDefinition
}
