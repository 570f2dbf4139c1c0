/*
 * Maps one user account from PascalCase JSON: identity and contact strings, sign-in and lock
 * timestamps, several token strings and a nested RubyTokenDto. The class holds no logic, and
 * tokens are carried as plain strings just as the JSON gives them. None of the properties is
 * marked to be skipped, so serializing an instance writes every one of them back.
 */
using System;
using Newtonsoft.Json;

namespace BELNOVIK.Switch.Dto.Wellalia
{
    public class UserDto
    {
        [JsonProperty("Address")]
        public string Address { get; set; }

        [JsonProperty("BusinessPhoneNumber")]
        public string BusinessPhoneNumber { get; set; }

        [JsonProperty("Company")]
        public string Company { get; set; }

        [JsonProperty("ConfirmationSentAt")]
        public DateTime? ConfirmationSentAt { get; set; }

        [JsonProperty("ConfirmationToken")]
        public string ConfirmationToken { get; set; }

        [JsonProperty("ConfirmedAt")]
        public DateTime? ConfirmedAt { get; set; }

        /// <summary>
        /// CreatedAt and UpdatedAt are non-nullable, so a JSON null for either throws, while the
        /// other timestamps accept null.
        /// </summary>
        [JsonProperty("CreatedAt")]
        public DateTime CreatedAt { get; set; }

        [JsonProperty("CurrentSignInAt")]
        public DateTime? CurrentSignInAt { get; set; }

        /// <summary>
        /// Deactivated is a plain bool, so an absent key reads as false.
        /// </summary>
        [JsonProperty("Deactivated")]
        public bool Deactivated { get; set; }

        [JsonProperty("DeletedAt")]
        public DateTime? DeletedAt { get; set; }

        [JsonProperty("Email")]
        public string Email { get; set; }

        /// <summary>
        /// Bound to the key "FailedAttmepts": that spelling, not the property name, decides
        /// matching, and a JSON null throws because the int is non-nullable.
        /// </summary>
        [JsonProperty("FailedAttmepts")]
        public int FailedAttmepts { get; set; }

        [JsonProperty("BelnovikForAutocadVersion")]
        public string BelnovikForAutocadVersion { get; set; }

        [JsonProperty("FirstName")]
        public string FirstName { get; set; }

        [JsonProperty("HomeHash")]
        public string HomeHash { get; set; }

        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("JobTitle")]
        public string JobTitle { get; set; }

        [JsonProperty("LastName")]
        public string LastName { get; set; }

        [JsonProperty("LastSignInAt")]
        public DateTime? LastSignInAt { get; set; }

        /// <summary>
        /// Locale is a plain string here, while ProjectDto and OperationDto use LocaleDto.
        /// </summary>
        [JsonProperty("Locale")]
        public string Locale { get; set; }

        [JsonProperty("LockedAt")]
        public DateTime? LockedAt { get; set; }

        [JsonProperty("MobilePhoneNumber")]
        public string MobilePhoneNumber { get; set; }

        [JsonProperty("Name")]
        public string Name { get; set; }

        [JsonProperty("Photo")]
        public string Photo { get; set; }

        [JsonProperty("PhotoFileMd5")]
        public string PhotoFileMd5 { get; set; }

        /// <summary>
        /// The space before ? changes nothing; these are ordinary nullable types.
        /// </summary>
        [JsonProperty("PhotoFileSize")]
        public int ?PhotoFileSize { get; set; }

        [JsonProperty("RememberCreatedAt")]
        public DateTime ?RememberCreatedAt { get; set; }

        [JsonProperty("RememberToken")]
        public string RememberToken { get; set; }

        [JsonProperty("ResetPasswordSetAt")]
        public DateTime ?ResetPasswordSetAt { get; set; }

        [JsonProperty("ResetPasswordToken")]
        public string ResetPasswordToken { get; set; }

        [JsonProperty("SignInCount")]
        public int ?SignInCount { get; set; }

        [JsonProperty("Token")]
        public string Token { get; set; }

        /// <summary>
        /// A null or absent "RubyToken" leaves this null, so reading RubyToken.Token needs a null
        /// check first.
        /// </summary>
        [JsonProperty("RubyToken")]
        public RubyTokenDto RubyToken { get; set; }

        [JsonProperty("UnlockToken")]
        public string UnlockToken { get; set; }

        [JsonProperty("UpdatedAt")]
        public DateTime UpdatedAt { get; set; }

        [JsonProperty("Uuid")]
        public Guid Uuid { get; set; }
    }
}
