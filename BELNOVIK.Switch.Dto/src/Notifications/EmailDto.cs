/*
 * Holds the email header fields of a notification, serialized with snake_case keys and nested as
 * NotificationDto.Email.
 */
using Newtonsoft.Json;

namespace BELNOVIK.Switch.Dto.Notifications
{
    public class EmailDto
    {
        #region Properties
        /// <summary>
        /// An array, so a null value is written as JSON null rather than left out.
        /// </summary>
        [JsonProperty("recipients")]
        public string[] Recipients { get; set; }

        [JsonProperty("sender")]
        public string Sender { get; set; }

        [JsonProperty("sender_name")]
        public string SenderName { get; set; }

        [JsonProperty("subject")]
        public string Subject { get; set; }
        #endregion Properties
    }
}
