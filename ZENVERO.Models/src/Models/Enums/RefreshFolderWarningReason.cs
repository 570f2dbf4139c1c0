/*
 * Reasons reported when a folder is refreshed; Ok is declared last, so its value is 7.
 */
namespace ZENVERO.Models.Models.Enums
{
	public enum RefreshFolderWarningReason
	{
		FolderMissing,
		PlanMissing,
		PlanRenamed,
		PlanMoved,
		FolderRemoved,
		LayerRemoved,
		LayerRenamed,
		Ok
	}
}
