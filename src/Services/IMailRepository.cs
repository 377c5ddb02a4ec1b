/*
 * Contract for sending one mail, reporting the result as a MailResponseCode.
 */
using FenroDor.Dto;

namespace FenroDor.Services
{
    public interface IMailRepository
    {
        // sends the mail
        MailResponseCode SendMail(MailRequestDto mailRequest);
    }
}
