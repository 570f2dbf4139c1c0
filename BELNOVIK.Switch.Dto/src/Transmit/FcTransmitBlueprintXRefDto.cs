/*
 * Concrete blueprint type used for cross-references, adding nothing to its base.
 */
namespace BELNOVIK.Switch.Dto.Transmit
{
    public class FcTransmitBlueprintXRefDto : FcTransmitBlueprintDto
    {
    }
}
