/*
 * A stored user's email, name and face data string as returned to callers.
 */
namespace FenroDor.Dto
{
    public class UserDispDto
    {
        public string Email { get; set; }
        public string Name { get; set; }
        public string FaceImage { get; set; }
    }
}
