// Stand-in for the cloud side the app calls: one loopback program serving the auth file over HTTPS
// (with its own self-signed certificate, written out so the host can trust it) and, over plain HTTP,
// the listings, regional, deep-link, image, remote-record and sign-in parts the auth file names.
// Settings: --host/--port/--https-port/--cert/--data/--state or BRIROLIN_BACKEND_HOST, _PORT,
// _HTTPS_PORT, _CERT, _DATA, _STATE.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Brirolin.Backend
{
    public class BackendSettings
    {
        public string Host = "127.0.0.1";
        public int Port = 5080;
        public int HttpsPort = 5443;
        public string CertPath = Path.Combine(AppContext.BaseDirectory, "backend-cert.pem");
        public string DataPath = Path.Combine(AppContext.BaseDirectory, "data.json");
        public string StatePath;

        public string HttpBase => $"http://{Host}:{Port}";
        public string AuthFileUrl => $"https://{Host}:{HttpsPort}/auth.json";

        public static BackendSettings Read(string[] args)
        {
            var s = new BackendSettings();
            s.Host = Setting(args, "host", "BRIROLIN_BACKEND_HOST") ?? s.Host;
            s.Port = int.Parse(Setting(args, "port", "BRIROLIN_BACKEND_PORT") ?? s.Port.ToString());
            s.HttpsPort = int.Parse(Setting(args, "https-port", "BRIROLIN_BACKEND_HTTPS_PORT") ?? s.HttpsPort.ToString());
            s.CertPath = Setting(args, "cert", "BRIROLIN_BACKEND_CERT") ?? s.CertPath;
            s.DataPath = Setting(args, "data", "BRIROLIN_BACKEND_DATA") ?? s.DataPath;
            s.StatePath = Setting(args, "state", "BRIROLIN_BACKEND_STATE");
            return s;
        }

        /// <summary>
        /// "--name value" or "--name=value" on the command line wins over the environment variable.
        /// </summary>
        private static string Setting(string[] args, string name, string env)
        {
            for (var i = 0; i < args.Length; i++)
            {
                if (args[i].StartsWith("--" + name + "=", StringComparison.Ordinal))
                    return args[i].Substring(name.Length + 3);
                if (args[i] == "--" + name && i + 1 < args.Length)
                    return args[i + 1];
            }
            return Environment.GetEnvironmentVariable(env);
        }
    }

    public static class Program
    {
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
        };

        // A 1x1 transparent PNG, the answer to every image path.
        private static readonly byte[] BlankPng = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

        public static void Main(string[] args)
        {
            var settings = BackendSettings.Read(args);
            var app = Build(settings);
            app.Start();
            Console.WriteLine($"Backend listening on {settings.HttpBase} and https://{settings.Host}:{settings.HttpsPort}");
            Console.WriteLine($"Auth file: {settings.AuthFileUrl} (certificate written to {settings.CertPath})");
            app.WaitForShutdown();
        }

        public static IResult Json(object value)
        {
            return Results.Json(value, JsonOptions);
        }

        public static WebApplication Build(BackendSettings settings)
        {
            var data = BackendData.Load(settings.DataPath);
            var certificate = MakeCertificate(settings.Host, settings.CertPath);
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = Array.Empty<string>() });
            builder.Logging.ClearProviders();
            builder.WebHost.ConfigureKestrel(k =>
            {
                var address = IPAddress.Parse(settings.Host);
                k.Listen(address, settings.Port);
                k.Listen(address, settings.HttpsPort, o => o.UseHttps(certificate));
            });
            var app = builder.Build();
            app.Use(async (context, next) =>
            {
                Console.WriteLine($"{context.Request.Method} {context.Request.Path}");
                context.Response.Headers.CacheControl = "no-store";
                await next();
            });

            app.MapGet("/auth.json", () => Json(AuthFile(settings)));
            app.MapGet("/img/{**path}", () => Results.Bytes(BlankPng, "image/png"));
            var listings = new Listings(data);
            listings.Map(app);
            var state = BackendState.Load(settings.StatePath);
            var signIn = new SignIn(data, state);
            signIn.Map(app);
            new RemoteRecord(data, listings, signIn, state).Map(app);
            return app;
        }

        /// <summary>
        /// The auth file: every base path on this backend's plain-HTTP listener, no trailing slash.
        /// Null registration_form makes the app use its built-in sign-in client id, forms and flows.
        /// </summary>
        private static object AuthFile(BackendSettings settings)
        {
            var b = settings.HttpBase;
            return new Dictionary<string, object>
            {
                ["janrainClientId"] = "YOUR_CLIENT_ID",
                ["CaptureAppId"] = "capture-app",
                ["EngageAppId"] = "engage-app",
                ["Paths"] = new Dictionary<string, string>
                {
                    ["Epg"] = b + "/epg",
                    ["epgv3"] = b + "/epgv3",
                    ["EpgAbout"] = b + "/about",
                    ["EpgSearch"] = b + "/search",
                    ["ChList"] = b + "/chl",
                    ["SrvList"] = b + "/srv",
                    ["Regional"] = b + "/reg",
                    ["RemoteRecord"] = b + "/rr",
                    ["CynotixId"] = b + "/jr",
                    ["Image"] = b + "/img",
                    ["DeepLink"] = b + "/dl",
                    ["Help"] = "",
                    ["Register"] = "",
                    ["Pairing"] = "",
                    ["Mac"] = "",
                },
            };
        }

        /// <summary>
        /// A fresh self-signed server certificate for the host address; its public part is written
        /// as PEM to certPath.
        /// </summary>
        private static X509Certificate2 MakeCertificate(string host, string certPath)
        {
            using var rsa = RSA.Create(2048);
            var request = new CertificateRequest("CN=" + host, rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            var names = new SubjectAlternativeNameBuilder();
            names.AddIpAddress(IPAddress.Parse(host));
            request.CertificateExtensions.Add(names.Build());
            request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
            using var certificate = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
            var directory = Path.GetDirectoryName(Path.GetFullPath(certPath));
            Directory.CreateDirectory(directory);
            File.WriteAllText(certPath, certificate.ExportCertificatePem());
            return X509CertificateLoader.LoadPkcs12(certificate.Export(X509ContentType.Pkcs12), null);
        }
    }
}
