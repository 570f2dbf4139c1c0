/*
 * Subscription summary: id under subscription_id, name, an offer type string, and an IsFree flag
 * that stays false when the key is absent.
 */
using Newtonsoft.Json;

namespace ZENVERO.Models.Dtos
{
	public class SubscriptionDto
	{
        [JsonProperty("subscription_id")]
        public string Id { get; set; }
        
        [JsonProperty("name")]
        public string Name { get; set; }
        
        [JsonProperty("offer_type")]
        public string OfferType { get; set; }

        [JsonProperty("is_free")]
        public bool IsFree { get; set; }
    }
}
