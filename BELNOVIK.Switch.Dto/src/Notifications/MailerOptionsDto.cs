/*
 * Carries the message body and optional labels for a notification's mailer_options object.
 */
using Newtonsoft.Json;

namespace BELNOVIK.Switch.Dto.Notifications
{
    public class MailerOptionsDto
    {
        #region Properties

        [JsonProperty("content")]
        public string Content { get; set; }

        /// <summary>
        /// NullValueHandling.Ignore drops this key from the output when null, whereas a null
        /// content is still written.
        /// </summary>
        [JsonProperty("project_name", NullValueHandling = NullValueHandling.Ignore)]
        public string ProjectName { get; set; }

        [JsonProperty("user_name", NullValueHandling = NullValueHandling.Ignore)]
        public string UserName { get; set; }
        #endregion Properties
    }
}
