/*
 * Enums for locales, creation origins, project phases and project types, each numbered implicitly
 * from zero in declaration order.
 */
namespace BELNOVIK.Switch.Dto.Wellalia;

public enum LocaleDto {
   Unknown,
   Ko,
   Ja,
   Zh,
   Fr,
   En,
   NbNo,
   Es419,
   DeDe,
   EsMx,
   EsEs,
   Esr,
   Es,
   De
}

public enum CreatedByDto {
   Unknown,
   Dashboard,
   BuildCreate,
   BuildDuplication,
   Api,
   Manual,
   Autocad,
   Revit,
   Transmit
}

/// <summary>
/// It has the same members in the same order as FcTransmitProjectPhaseDto, so an integer cast
/// between the two keeps each phase.
/// </summary>
public enum ProjectPhaseDto {
   Undefined,
   Preparation,
   Vat,
   Work,
   StructuralWork,
   Architectural,
   Handover,
   Acceptance,
   Period,
   Operation,
}

public enum ProjectTypeDto
{
    /// <summary>
    /// Unknown comes last here, so ProProject is the zero default.
    /// </summary>
    ProProject,
    Unknown
}
