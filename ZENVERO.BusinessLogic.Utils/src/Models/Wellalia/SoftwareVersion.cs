/*
 * Data holder pairing a software name with its version.
 */
using System;

namespace ZENVERO.BusinessLogic.Utils.Models.Wellalia
{
	public class SoftwareVersion
	{
		public string Name    { get; set; }
		public Version Version { get; set; }
	}
}
