using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using com.sap.nw.nwbc.model.api;
using Xunit;

namespace com.sap.nw.nwbc.config.tests
{
    public class PushChannelTests
    {
        public PushChannelTests()
        {
            TestEnv.Init();
        }

        /// <summary>Records every box and answers with its first (OK) button.</summary>
        private class RecordingDialog : IMessageBox
        {
            public readonly List<string> Texts = new List<string>();

            public string Show(string title, string message, MessageIcon icon, bool preventShutDownOnClosing, string optionalDefaultButton, params string[] buttons)
            {
                // Locked because the push channel may show boxes from a thread other than the
                // test's.
                lock (Texts) Texts.Add(title + ": " + message);
                return buttons[0];
            }

            public string Show(string title, string message, MessageIcon icon, bool preventShutDownOnClosing, string optionalDefaultButton, string choiceId,
                bool permanentlyPersistChoice, bool canChoiseExpire = false, TimeSpan willExpireIn = default(TimeSpan), params string[] buttons)
                => Show(title, message, icon, preventShutDownOnClosing, optionalDefaultButton, buttons);
        }

        private static string Run(string file, string arguments)
        {
            // Output is read to its end before WaitForExit, so a full pipe cannot block the child;
            // a nonzero exit fails the test here.
            using var process = Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true });
            var output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            Assert.Equal(0, process.ExitCode);
            return output.Trim();
        }

        [Fact]
        public void ConnectToApcShowsEachPushedMessage()
        {
            // A self-signed certificate for 127.0.0.1 and the messages for the stand-in server.
            var dir = TestEnv.NewDir("push");
            Run("openssl", $"req -x509 -newkey rsa:2048 -nodes -keyout {dir}/key.pem -out {dir}/cert.pem -subj /CN=127.0.0.1 -addext subjectAltName=IP:127.0.0.1 -days 1");
            // The -legacy switch selects the older PKCS#12 encryption for the file the server
            // loads with the password test.
            Run("openssl", $"pkcs12 -export -legacy -in {dir}/cert.pem -inkey {dir}/key.pem -out {dir}/cert.pfx -passout pass:test");
            File.WriteAllText(Path.Combine(dir, "messages.json"),
                "[{\"MESSAGE1\":\"@5B@Server down\",\"MESSAGE2\":\"at noon\",\"MESSAGE3\":\"\"},{\"MESSAGE1\":\"Back up\"}]");
            var thumbprint = new X509Certificate2($"{dir}/cert.pfx", "test").Thumbprint;
            // Mono's ClientWebSocket asks no callback but trusts the roots of the user's store, which
            // TestEnv keeps in its temp folder; .NET Framework asks ServicePointManager (set below).
            var trust = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".mono", "new-certs", "Trust");
            Directory.CreateDirectory(trust);
            // The file is named by the subject hash openssl prints plus ".0", the lookup name in
            // such trust folders.
            File.Copy($"{dir}/cert.pem", Path.Combine(trust, Run("openssl", $"x509 -hash -noout -in {dir}/cert.pem") + ".0"), true);

            var exe = typeof(PushChannelServer.Program).Assembly.Location;
            var mono = Type.GetType("Mono.Runtime") != null;
            // No port argument, so the server takes a free port and prints it on its first line.
            var start = new ProcessStartInfo(mono ? "mono" : exe, (mono ? exe + " " : "") + $"{dir}/cert.pfx test {dir}/messages.json")
                { UseShellExecute = false, RedirectStandardOutput = true };
            var field = typeof(NwbcConfiguration).GetField("_dialogInterface", BindingFlags.NonPublic | BindingFlags.Instance);
            var dialog = new RecordingDialog();
            using var server = Process.Start(start);
            try
            {
                field.SetValue(NwbcConfiguration.Instance, dialog);
                ServicePointManager.ServerCertificateValidationCallback = (s, cert, chain, errors) => cert?.GetCertHashString() == thumbprint;
                var port = new Uri(server.StandardOutput.ReadLine().Substring("Listening on ".Length)).Port;
                var cookies = new CookieContainer();
                cookies.Add(new Cookie("MYSAPSSO2", "ticket", "/", "127.0.0.1"));

                PushChannel.ConnectToApc(cookies, new Connection("https://127.0.0.1:" + port + "/sap/bc/ui2/nwbc/"));

                var output = server.StandardOutput.ReadToEndAsync();
                Assert.True(output.Wait(20000) && server.WaitForExit(20000));
                Assert.Contains("Cookie: MYSAPSSO2=ticket", output.Result);
                Assert.Contains("client sent: message to push channel", output.Result);
                // The server ends only after the client closed, which it does after the last box.
                // One box per pushed message and none for the server's close frame.
                Assert.Equal(new[] { "System Message: Server down\nat noon\n", "System Message: Back up\n\n" }, dialog.Texts);
            }
            finally
            {
                ServicePointManager.ServerCertificateValidationCallback = null;
                field.SetValue(NwbcConfiguration.Instance, null);
                if (!server.HasExited) server.Kill();
            }
        }

        [Fact]
        public void ParseResponseCutsIconAndIgnoresTextWithoutJson()
        {
            // Text before the JSON and the trailing NUL are ignored; the date is read from the key
            // DELTE_DATE.
            var message = PushChannel.ParseResponse("msg {\"MESSAGE1\":\"@5B@Server down\",\"SERVER_NAME\":\"srv\",\"DELTE_DATE\":\"20250101\",\"MESSAGE_ID\":\"42\"}\0");
            Assert.Equal("@5B@", message.Icon1);
            Assert.Equal("Server down", message.Message1);
            Assert.Equal("srv", message.ServerName);
            Assert.Equal("20250101", message.DeleteDate);
            Assert.Equal("42", message.ID);

            // Text without JSON still gives a message object, with its fields left null.
            var empty = PushChannel.ParseResponse("server down");
            Assert.Null(empty.Message1);
            Assert.Null(empty.Icon1);
        }
    }
}
