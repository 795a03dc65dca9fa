/*
 * Sends the Mill case's AR marker by mail from the AR prompt. Delivery is checked against an
 * in-process netDumbster SMTP server on the loopback address at the app's SMTP port. OpenPrompt
 * reaches the prompt and Send types an address and taps send, and together they give each scenario
 * its sequence of steps. With the template present, the mail is HTML that links the marker URL.
 * Without the template, or without the bucket, the body is just the URL.
 */
using System.IO;
using System.Linq;
using System.Net;
using netDumbster.smtp;
using Xunit;

namespace WelveRa.Tests
{
    public class MailTests
    {
        private const string MarkerUrl = "https://s3.eu-central-1.amazonaws.com/dravazaapplive/Categories/Buildings/Cases/Mill/Marker.pdf";

        private static void OpenPrompt(TestApp app)
        {
            app.OpenCase("CategoryButton#1", "CaseButton");
            app.Run("toggle AR");
            app.Run("tap SendARMarker");
        }

        private static string Send(TestApp app, string address, string until = null)
        {
            app.Run("type MarkerAddress " + address);
            return app.Run("tap MarkerSend", until);
        }

        [Fact]
        public void MarkerMailArrivesWithTheMarkerUrlInTheTemplateOrAlone()
        {
            // The SMTP server listens on the port from app.Settings, so it receives what the app
            // sends.
            using (var app = new TestApp())
            using (var smtp = Configuration.Configure().WithAddress(IPAddress.Loopback).WithPort(app.Settings.SmtpPort).Build())
            {
                OpenPrompt(app);
                Assert.Contains("text MarkerStatus: Marker sent to someone@demo.example.", Send(app, "someone@demo.example", "Marker sent"));
                var mail = Assert.Single(smtp.ReceivedEmail);
                Assert.Equal("someone@demo.example", mail.ToAddresses.Single().Address);
                Assert.Equal("AR marker for Mill", mail.Headers["Subject"]);
                Assert.Contains("Content-Type: text/html", mail.Data);
                // The template mail is HTML, and its first part contains a link to the marker URL.
                Assert.Contains("<a href=\"" + MarkerUrl + "\">", mail.MessageParts[0].BodyData);

                // Removing the template from the bucket makes the next mail's body the bare marker
                // URL.
                Backend.Instance.Put("Mail/Template.html", null);
                try
                {
                    Send(app, "other@demo.example", "Marker sent to other");
                    var alone = smtp.ReceivedEmail.Single(m => m.ToAddresses[0].Address == "other@demo.example");
                    Assert.Equal(MarkerUrl, alone.MessageParts[0].BodyData.Trim());
                }
                finally
                {
                    // The finally block puts the stub template back even if the assertions fail,
                    // so later mails can use it again.
                    Backend.Instance.Put("Mail/Template.html", File.ReadAllText(Path.Combine(Backend.Root, "stubs/bucket/Mail/Template.html")));
                }

                // The bucket not reachable at all: the same.
                WelveRa.Backend.S3ClientBuilder.ServiceUrl = "http://127.0.0.1:" + Backend.FreePort();
                Send(app, "third@demo.example", "Marker sent to third");
                var offline = smtp.ReceivedEmail.Single(m => m.ToAddresses[0].Address == "third@demo.example");
                Assert.Equal(MarkerUrl, offline.MessageParts[0].BodyData.Trim());
            }
        }

        [Fact]
        public void SmtpFailureSaysWhatWentWrong()
        {
            using (var app = new TestApp())
            {
                OpenPrompt(app);
                // No SMTP server listening yet.
                var shown = Send(app, "someone@demo.example", "failed");
                Assert.Contains("text MarkerStatus: Sending failed:", shown);
                Assert.Contains("button MarkerSend\n", shown);

                // Opening a case again closes the prompt.
                app.Run("tap Back", "CaseButton");
                Assert.DoesNotContain("MarkerAddress", app.Run("tap CaseButton", "toggle AR"));
            }
        }
    }
}
