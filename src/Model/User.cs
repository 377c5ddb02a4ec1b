/*
 * Stored user keyed by email address; FaceImage holds face data as a string and RestrictedApps the
 * user's monitored executables.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace FenroDor.Model
{
    public class User
    {
        [Key]
        public string UserEMailID { get; set; }
        [Required]
        [MaxLength(128)]
        public string Name { get; set; }
        public string FaceImage { get; set; }
        public string LoginId { get; set; }
        public List<RestrictedApp> RestrictedApps { get; set; }
    }
}
