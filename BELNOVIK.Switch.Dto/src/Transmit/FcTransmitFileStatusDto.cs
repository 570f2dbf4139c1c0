namespace BELNOVIK.Switch.Dto.Transmit;

/// <summary>
/// Explicit int base; members are numbered by position from NotFound as zero, so insert new
/// statuses only at the end to keep stored values stable.
/// </summary>
public enum FcTransmitFileStatusDto  : int
{
    /// <summary>
    /// Référence non trouvée.
    /// </summary>
    NotFound,
    /// <summary>
    /// Valide.
    /// </summary>
    Ok,
    /// <summary>
    /// Valide mais la date de dernière modification serveur n'est pas la même que la date de téléchargement.
    /// </summary>
    Modified,
    /// <summary>
    /// Nouveau fichier.
    /// </summary>
    New,
    /// <summary>
    /// Exclu de la transmittal.
    /// </summary>
    Ignored,
    /// <summary>
    /// Référence discontinue (ex: AutoCAD).
    /// </summary>
    Unloaded,
    /// <summary>
    /// Supprimé.
    /// </summary>
    Delete
}
