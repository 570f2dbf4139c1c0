/*
 * Top-level notification payload: an application name plus the nested email and mailer_options
 * objects, each serialized through its own class's key mappings.
 */
using Newtonsoft.Json;

namespace BELNOVIK.Switch.Dto.Notifications
{
    public class NotificationDto
    {
        #region Properties

        [JsonProperty("application")]
        public string Application { get; set; }

        [JsonProperty("email")]
        public EmailDto Email { get; set; }

        [JsonProperty("mailer_options")]
        public MailerOptionsDto MailerOptions { get; set; }
        #endregion Properties
    }
}
