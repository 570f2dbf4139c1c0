/*
 * Plain user record with IDs, email, names, image and an active flag.
 */
namespace ZENVERO.Models.Models
{
    public class UserBelnovik
    {
        public string FcUserId { get; set; }

        public string LegacyId { get; set; }

        public string Email { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string ImageFile { get; set; }

        public bool IsActive { get; set; }

    }
}
