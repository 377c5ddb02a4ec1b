/*
 * Mail send result codes: zero means success, negatives mean errors.
 */
namespace FenroDor.Dto
{
    public enum MailResponseCode : int
    {
        ERROR_MAIL_BODY_EMPTY = -3,
        ERROR_MAIL_TO_ADDRESS_EMPTY = -2,
        ERROR_MAIL_SEND_FAIL = -1,
        SUCCESS = 0,
    }
}
