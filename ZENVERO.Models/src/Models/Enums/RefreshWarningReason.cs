/*
 * Causes of a refresh warning, numbered 0 to 5 in declaration order.
 */
namespace ZENVERO.Models.Models.Enums
{
	public enum RefreshWarningReason
	{
		NewInWeb,
		ZoningFileLocalyUpdated,
		FolderMissing,
		FileZipModified,
		ZoningSettingsModified,
		FolderDeletedOnWebApp
	}
}
