/*
 * Sends one plain-text mail over SMTP using MailKit, with a fixed sender address and the host name
 * read from the SmtpHost configuration entry. Any failure while connecting, authenticating or
 * sending is written to the console and returned as ERROR_MAIL_SEND_FAIL instead of being thrown;
 * building the message happens before the try and is not covered.
 */
using System;
using MailKit;
using MailKit.Net.Smtp;
using Microsoft.Extensions.Configuration;
using MimeKit;
using FenroDor.Dto;

namespace FenroDor.Services
{
    public class MailRepository : IMailRepository
    {
        //  application settings, which name the SMTP host
        private readonly IConfiguration mConfiguration;

        /// <summary>
        /// Configuration comes from the host's dependency container, where this repository is
        /// registered per request.
        /// </summary>
        public MailRepository(IConfiguration configuration)
        {
            mConfiguration = configuration;
        }

        public MailResponseCode SendMail(MailRequestDto mailRequest)
        {
            var returnCode = MailResponseCode.SUCCESS;
            var message = new MimeMessage();
            message.From.Add (new MailboxAddress ("Support for fenlebex", "support@helpdesk.example"));
            message.To.Add (new MailboxAddress (mailRequest.ToName, mailRequest.ToAddress));
            // A null or empty carbon-copy address skips the copy, whatever CcName holds.
            if (!string.IsNullOrEmpty(mailRequest.CcAddress))
            {
                message.Cc.Add (new MailboxAddress (mailRequest.CcName, mailRequest.CcAddress));
            }
            message.Subject = mailRequest.Subject;
            message.Body = new TextPart ("plain") {
                Text = mailRequest.Body
            };
            try
            {
                using (var client = new SmtpClient ()) {
                    // Port 465 with the SSL flag set opens an implicitly encrypted connection
                    // before any SMTP exchange.
                    client.Connect (mConfiguration["SmtpHost"], 465, true);
                    client.Authenticate ("<SMTP_USER>", "<SMTP_PASSWORD>");
                    client.Send (message);
                    // Passing true sends QUIT before the connection closes.
                    client.Disconnect (true);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                returnCode = MailResponseCode.ERROR_MAIL_SEND_FAIL;
            }

            return returnCode;
        }
    }
}
