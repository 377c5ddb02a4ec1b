/*
 * Holds a single identifier string for a request.
 */
namespace FenroDor.Dto
{
    public class UserGetDto
    {
        public string Id { get; set; }
    }
}
