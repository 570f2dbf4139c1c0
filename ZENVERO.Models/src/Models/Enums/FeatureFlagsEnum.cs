/*
 * Bit flags, one power of two per feature, combined with |: ShowItems | OpenPlan is 1 + 32 = 33.
 * No member has the value 0.
 */
using System;
namespace ZENVERO.Models.Models.Enums
{

	[Flags]
	public enum FeatureFlagsEnum
	{
		ShowItems = 1,		
		Partitioning = 2,
		PublishPartitioning = 4,
		LinkedZone = 8,
		AddLocation = 16,
		OpenPlan = 32,
		Open3dPlan = 64,
		AddCurrentFile = 128,
		ErrorCanExportFolder = 256,
		Clouds = 512,
		Cloud4Archi = 1024,
		AbacusPositionning = 2048,
		ControlAbacus = 4096,
		Others = 8192,
	}
}
