/*
 * User account with profile, images, login tokens and connection mode, plus a display name built
 * from the name parts.
 */
using System;
using ZENVERO.Models.Models;

namespace ZENVERO.Models.Models
{
    [Serializable]
    public class User : CommonEntity
    {
        /// <summary>
        /// Every string field here starts as empty, not null, so the Email branch of Name applies
        /// unless null is assigned explicitly.
        /// </summary>
        public string Email { get; set; } = "";
        public UserAuthentification UserAuthentification { get; set; }
        public string FcUserId { get; set; } = "";
        public string IdToken { get; set; } = "";
        public string AccessToken { get; set; } = "";
        public string DataCenter { get; set; } = "";

        public string RefreshToken { get; set; } = "";

        public string CodeVerifier { get; set; } = "";

        /// <summary>
        /// Sets an empty authentication record and an undetermined connection mode, so neither is
        /// null on a new user.
        /// </summary>
        public User()
        {
            UserAuthentification = new UserAuthentification();
            UserConnexionMode = UserConnexionMode.Indeterminate;
        }

        public UserConnexionMode UserConnexionMode { get; set; }

        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string OrganisationName { get; set; }
        public string Password { get; set; }
        public string ImageFile { get; set; }
        public int ImageHeight { get; set; }
        public int ImageWidth { get; set; }
        public string ImageMime { get; set; }
        public string LegacyId { get; set; }

        public bool IsActive { get; set; }

        public string ProjectRoleId { get; set; }

        public MediaResource MediaResource { get; set; }

        /// <summary>
        /// Overrides the inherited name with a computed one.
        /// </summary>
        public override String Name
        {
            get
            {
                // If either part is set, the two are joined with a space and trimmed: first "Ann"
                // and last null give "Ann", and both empty strings give "".
                if (FirstName != null || LastName != null)
                {
                    return (FirstName + " " + LastName).Trim();
                }
                else if (Email != null)
                {
                    return Email.Trim();
                }
                else
                {
                    return string.Empty;
                }
            }
            // Assigning Name writes FirstName only; LastName keeps its value, so reading Name back
            // can return more than what was assigned.
            set
            {
                FirstName = value;
            }
        }

    }

    /// <summary>
    /// Authentication state; the lower-case property names likely match a JSON payload.
    /// </summary>
    [Serializable]
    public class UserAuthentification
    {
        public Boolean exists { get; set; }

        public string idp_info { get; set; }

        /// <summary>
        /// Starts with exists false and no identity provider info.
        /// </summary>
        public UserAuthentification()
        {
            this.exists = false;
            this.idp_info = null;
        }
    }
}
