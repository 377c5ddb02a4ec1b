/*
 * Fields for one plain-text mail; the carbon copy is added only when its address is non-empty.
 */
namespace FenroDor.Dto
{
    public class MailRequestDto
    {
        public string ToName { get; set; }
        public string ToAddress { get; set; }
        public string CcName { get; set; }
        public string CcAddress { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
    }
}
