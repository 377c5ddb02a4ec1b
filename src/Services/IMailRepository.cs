using FenroDor.Dto;

namespace FenroDor.Services
{
    public interface IMailRepository
    {
        MailResponseCode SendMail(MailRequestDto mailRequest);
    }
}
