/*
 * One monitored executable stored for a user, keyed by an integer Id and tied to the user through
 * UserId.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace FenroDor.Model
{
    public class RestrictedApp
    {
        [Key]
        public int Id { get; set; }
        public string AppName { get; set; }
        public string AppPath { get; set; }
        [ForeignKey("Users")]
        public string UserId { get; set; }
    }
}
