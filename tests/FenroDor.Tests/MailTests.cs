/*
 * posts support mails to the sendmail endpoint and checks three outcomes: a sent mail reaches the
 * SMTP sink, missing fields are refused with their codes, and a failed send answers 500. The sink
 * saves every message as an .eml file in the folder named by MAIL_SINK_FOLDER, and the tests find
 * their mail by reading those files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Xunit;

namespace FenroDor.Tests
{
    //  needs the mail sink from stubs/ that .ci/run starts, and SmtpHost and SSL_CERT_FILE set for it
    [Collection("BackEnd")]
    public class MailTests
    {
        private const string API = "fenlebex/api/mail/sendmail";
        private readonly BackEndFactory mFactory;

        public MailTests(BackEndFactory factory)
        {
            mFactory = factory;
        }

        [Fact]
        public async Task SentMailReachesTheMailServer()
        {
            // a fresh Guid in the subject tells this mail apart from other .eml files in the sink
            // folder; Single below fails if none or more than one matches.
            var subject = "Support request " + Guid.NewGuid().ToString("N");

            var response = await mFactory.CreateClient().PostAsJsonAsync(API, new
            {
                toName = "Ann", toAddress = "ann@example.com", ccName = "Bob", ccAddress = "bob@example.com",
                subject, body = "The app does not start."
            });

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            // a successful send answers 200 with the body "0".
            Assert.Equal("0", await response.Content.ReadAsStringAsync());
            var folder = Environment.GetEnvironmentVariable("MAIL_SINK_FOLDER");
            var mail = Directory.GetFiles(folder, "*.eml").Select(File.ReadAllText).Single(text => text.Contains(subject));
            Assert.Contains("To: Ann <ann@example.com>", mail);
            Assert.Contains("Cc: Bob <bob@example.com>", mail);
            Assert.Contains("The app does not start.", mail);
        }

        [Fact]
        public async Task MailWithoutAddressOrBodyIsRejected()
        {
            var client = mFactory.CreateClient();

            var noAddress = await client.PostAsJsonAsync(API, new { toAddress = "", body = "text" });
            // body is left out, not sent empty, while toAddress is set; each refusal carries its
            // own code.
            var noBody = await client.PostAsJsonAsync(API, new { toAddress = "ann@example.com" });

            Assert.Equal(422, (int) noAddress.StatusCode);
            Assert.Contains("ERROR_MAIL_TO_ADDRESS_EMPTY", await noAddress.Content.ReadAsStringAsync());
            Assert.Equal(422, (int) noBody.StatusCode);
            Assert.Contains("ERROR_MAIL_BODY_EMPTY", await noBody.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task FailedSendAnswers500()
        {
            var client = mFactory.WithWebHostBuilder(builder => builder.ConfigureAppConfiguration((context, config) =>
                config.AddInMemoryCollection(new Dictionary<string, string> { ["SmtpHost"] = "127.0.0.2" })))
                .CreateClient();

            var response = await client.PostAsJsonAsync(API,
                new { toAddress = "ann@example.com", subject = "Support request", body = "text" });

            Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
            Assert.Contains("ERROR_MAIL_SEND_FAIL", await response.Content.ReadAsStringAsync());
        }
    }
}
