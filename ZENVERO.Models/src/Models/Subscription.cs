/*
 * Subscription with a name, an offer type and a free flag.
 */
namespace ZENVERO.Models.Models
{
    public class Subscription
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string OfferType { get; set; }
        public bool IsFree { get; set; }
    }
}
