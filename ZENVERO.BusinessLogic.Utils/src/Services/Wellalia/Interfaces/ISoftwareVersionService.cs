/*
 * Looks up, asynchronously, the SoftwareVersion held for the given software name.
 */
using System.Threading.Tasks;
using ZENVERO.BusinessLogic.Utils.Models.Wellalia;

namespace ZENVERO.BusinessLogic.Utils.Services.Wellalia.Interfaces
{
	public interface ISoftwareVersionService
	{
		Task<SoftwareVersion> GetSoftwareVersion(string softwareName);
	}
}
