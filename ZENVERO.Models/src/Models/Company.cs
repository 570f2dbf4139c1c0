/*
 * Company entity, adding a string identifier to the inherited name and enabled flag.
 */
namespace ZENVERO.Models.Models
{
    [Serializable]
    public class Company : CommonEntity
    {
        public string Id { get; set; }
    }
}
