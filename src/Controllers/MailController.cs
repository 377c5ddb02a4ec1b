/*
 * Sends mail through the injected repository after checking the request locally, and maps the
 * outcome to HTTP codes using MailResponseCode. A failed local check gives 422, and a non-success
 * code from the repository gives 500. Success returns 200 with the SUCCESS code in the body.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Cors;
using FenroDor.Dto;
using FenroDor.Services;

namespace FenroDor.Controllers
{
    //  major API - 'fenlebex/api'
    [Route("fenlebex/api/[controller]")]
    [ApiController]
    public class MailController : Controller
    {
        //  mail operations repository
        private readonly IMailRepository mIMailRepository;

        public MailController(IMailRepository mailRepository)
        {
            mIMailRepository = mailRepository;
        }

        [EnableCors("_myAllowSpecificOrigins")]
        [HttpPost("sendmail")]
        [ProducesResponseType(200)]
        [ProducesResponseType(422)]
        [ProducesResponseType(500)]
        public IActionResult SendMail(MailRequestDto mailRequest)
        {
            //  validations
            MailResponseCode resCode = MailResponseCode.SUCCESS;
            // Only the first failing check is reported, so an empty address masks an empty body.
            // For example, both empty gives ERROR_MAIL_TO_ADDRESS_EMPTY (-2).
            if (string.IsNullOrEmpty(mailRequest.ToAddress))
            {
                resCode = MailResponseCode.ERROR_MAIL_TO_ADDRESS_EMPTY;
            }
            else if (string.IsNullOrEmpty(mailRequest.Body))
            {
                resCode = MailResponseCode.ERROR_MAIL_BODY_EMPTY;
            }

            if (resCode == MailResponseCode.SUCCESS)
            {
                // The repository is reached only when both checks pass, and its code overwrites
                // the validation result.
                resCode = mIMailRepository.SendMail(mailRequest);

                //  internal server error
                if (resCode != MailResponseCode.SUCCESS)
                {
                    ModelState.AddModelError("", string.Format("Send mail failed with code - {0}", resCode));
                    return StatusCode(500, ModelState);
                }
            }
            else
            {
                // Validation codes are formatted by name into the message and answered with 422,
                // not 500.
                ModelState.AddModelError("", string.Format("Mail send failed with Code - {0}", resCode));
                return StatusCode(422, ModelState);
            }

            // At this point resCode can only be SUCCESS.
            return Ok(resCode);
        }
    }
}
