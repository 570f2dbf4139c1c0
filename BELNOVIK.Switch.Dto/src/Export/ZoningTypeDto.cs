/*
 * Two zoning kinds, numbered implicitly from zero: Architectural 0, StructuralWork 1.
 */
namespace BELNOVIK.Switch.Dto.Export;

public enum ZoningTypeDto
{
    Architectural,
    StructuralWork
}
