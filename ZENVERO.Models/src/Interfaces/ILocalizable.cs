/*
 * Contract pairing a base Name with a LocalizedName, both settable strings.
 */
namespace ZENVERO.Models.Interfaces
{
    public interface ILocalizable
    {
        string Name { get; set; }
        string LocalizedName { get; set; }
    }
}
