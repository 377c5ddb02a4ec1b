//  Stand-in for the support mail server (SMTP with TLS on connect, port 465), which cannot be had here.
//  A local mail sink that hands on to the SmtpServer package: it listens on 127.0.0.1:465 with a
//  self-signed certificate for localhost that it makes at start and writes out as PEM, takes any
//  login, and writes each message that it receives as an .eml file into the mail folder.
//  Start the back end with SSL_CERT_FILE=<that PEM> so that its mail client trusts the certificate.
//  usage: dotnet run --project stubs/SmtpSink -- <mail folder> <certificate PEM file>
using System;
using System.Buffers;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using SmtpServer;
using SmtpServer.Authentication;
using SmtpServer.ComponentModel;
using SmtpServer.Protocol;
using SmtpServer.Storage;

namespace SmtpSink
{
    //  writes each received message as an .eml file
    public class EmlFolderStore : MessageStore
    {
        private readonly string mFolder;

        public EmlFolderStore(string folder)
        {
            mFolder = folder;
        }

        public override async Task<SmtpResponse> SaveAsync(ISessionContext context, IMessageTransaction transaction,
            ReadOnlySequence<byte> buffer, CancellationToken cancellationToken)
        {
            var path = Path.Combine(mFolder, DateTime.UtcNow.ToString("yyyy_MM_dd_HH_mm_ss_fff") + "_" +
                                             Guid.NewGuid().ToString("N") + ".eml");
            await File.WriteAllBytesAsync(path, buffer.ToArray(), cancellationToken);
            Console.WriteLine("received " + path);
            return SmtpResponse.Ok;
        }
    }

    public static class Program
    {
        public static async Task Main(string[] args)
        {
            var folder = Directory.CreateDirectory(args[0]).FullName;
            var pemPath = Path.GetFullPath(args[1]);

            //  self-signed certificate for localhost, written out as PEM for the client to trust
            var key = RSA.Create(2048);
            var request = new CertificateRequest("CN=localhost", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            var names = new SubjectAlternativeNameBuilder();
            names.AddDnsName("localhost");
            names.AddIpAddress(IPAddress.Loopback);
            request.CertificateExtensions.Add(names.Build());
            var certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
            File.WriteAllText(pemPath, certificate.ExportCertificatePem());

            var options = new SmtpServerOptionsBuilder()
                .ServerName("localhost")
                .Endpoint(builder => builder
                    .Endpoint(new IPEndPoint(IPAddress.Loopback, 465))
                    .IsSecure(true)
                    .Certificate(certificate))
                .Build();
            var services = new ServiceProvider();
            services.Add(new EmlFolderStore(folder));
            services.Add(new DelegatingUserAuthenticator((user, password) => true));

            Console.WriteLine("mail sink on 127.0.0.1:465, certificate " + pemPath + ", mail folder " + folder);
            await new SmtpServer.SmtpServer(options, services).StartAsync(CancellationToken.None);
        }
    }
}
