/*
 * Project phases numbered 0 to 9 in declaration order, with Undefined as the default.
 */
namespace BELNOVIK.Switch.Dto.Transmit;

public enum FcTransmitProjectPhaseDto  : int
{
    Undefined,
    Preparation,
    Vat,
    Work,
    StructuralWork,
    Architectural,
    Handover,
    Acceptance,
    Period,
    Operation
}
