/*
 * Transmit project sources; FcT4A is value 0 and so the default.
 */
namespace BELNOVIK.Switch.Dto.Transmit;

public enum FcTransmitProjectSourceDto  : int
{
    FcT4A,
    Fc4A,
    FcT4R
}
