/*
 * Covers the login screen, the guest path, ErrorMessage's mapping from server text to error type,
 * and the errors that can arrive while categories load. One test starts its own
 * AccessControlServer from inline JSON and points the access service at its address after a first,
 * failing login. Another test changes the address and the token in place, then calls
 * CategoryView.Show directly to trigger each error.
 */
using Servers;
using WelveRa.Services;
using WelveRa.UI.CategoryView;
using Xunit;

namespace WelveRa.Tests
{
    public class LoginTests
    {
        [Fact]
        public void AWrongPasswordStaysOnTheLoginWithItsMessage()
        {
            using (var app = new TestApp())
            {
                var shown = app.LogIn(password: "wrong", until: "Wrong e-mail");
                Assert.Contains("text Message: Wrong e-mail or password.", shown);
                Assert.Contains("button LogIn\n", shown);
                Assert.DoesNotContain("CategoryButton", shown);
            }
        }

        [Fact]
        public void GuestGetsTheLoginIconWhichReturnsToLoginWithoutMessage()
        {
            using (var app = new TestApp())
            {
                // A guest login puts the guest account and the default token on the access
                // service.
                Assert.Contains("button LoginIcon", app.LogIn(guest: true));
                var access = ServiceLocator.UserAccessService;
                Assert.Equal("guest.account@demo.example", access.Username);
                Assert.Same(access.DefaultUserToken, access.Token);

                var shown = app.Run("tap LoginIcon");
                Assert.Contains("input Email", shown);
                // Leaving through the login icon shows the login form without any message.
                Assert.DoesNotContain("text Message", shown);
                Assert.DoesNotContain("CategoryButton", shown);
            }
        }

        [Fact]
        public void ErrorMessageClassifiesEachServerText()
        {
            var cases = new (string, ErrorMessage.ErrorType)[]
            {
                ("[{\"Error\":\"Token expired\"}]", ErrorMessage.ErrorType.TokenExpired),
                ("[{\"Error\":\"Bad Email or password\"}]", ErrorMessage.ErrorType.BadLoginOrPass),
                ("User not connected to access control system", ErrorMessage.ErrorType.UserNotActive),
                ("[{\"Error\":\"No accessible categories\"}]", ErrorMessage.ErrorType.NoCategories),
                ("[{\"Error\":\"No accessible cases in category\"}]", ErrorMessage.ErrorType.NoCasesInCategory),
                ("[{\"Error\":\"Case Mill not accessible\"}]", ErrorMessage.ErrorType.CaseNoAccess),
                ("Connection failed", ErrorMessage.ErrorType.ConnectionFailed),
                ("No response from access server", ErrorMessage.ErrorType.NoResponse),
                ("Access control system error 500", ErrorMessage.ErrorType.UnknownServerError),
                ("Something else", ErrorMessage.ErrorType.UnknownError),
            };
            // Every listed text must map to its type, with NoError false.
            foreach (var (text, type) in cases)
            {
                var error = new ErrorMessage(text);
                Assert.Equal((type, false), (error.Type, error.NoError));
            }

            // A reply without an Error text is no error, also when parsed again.
            var reply = new ErrorMessage(null);
            reply.TryParseError();
            // A null text yields NoError, and calling TryParseError again keeps that result.
            Assert.Equal((ErrorMessage.ErrorType.NoError, true), (reply.Type, reply.NoError));
        }

        [Fact]
        public void AnEmptyCategoryStillLetsTheListLoadButNoCategoriesIsAnError()
        {
            // The demo user has Water with one case and an empty Buildings grant; the guest has
            // Water only.
            const string users = "{\"Users\":[" +
                                 "{\"Email\":\"demo.user@demo.example\",\"Password\":\"demo-password\",\"Grants\":{\"Water\":[\"Harbour\"],\"Buildings\":[]}}," +
                                 "{\"Email\":\"guest.account@demo.example\",\"Password\":\"guest-password\",\"Grants\":{\"Water\":[\"Harbour\"]}}]}";
            using (var server = AccessControlServer.FromJson(users))
            using (var app = new TestApp())
            {
                // This first login goes to the default access address, before the test switches to
                // the inline server.
                var shown = app.LogIn(email: "no.access@demo.example", password: "no-access-password", until: "Unhandled error");
                Assert.Contains("text Message: Unhandled error on UserAccessManifestsError. / [{\"Error\":\"No accessible categories\"}]", shown);
                Assert.DoesNotContain("CategoryButton", shown);

                var access = ServiceLocator.UserAccessService;
                access.ProjectWebAddress = server.Address;
                app.Run("type Email demo.user@demo.example");
                app.Run("type Password demo-password");
                shown = app.Run("tap LogIn", "CategoryButton");
                // The empty Buildings category is still listed but disabled. Both categories count
                // toward the two manifests.
                Assert.Contains("button CategoryButton#1 (disabled) \"Building\"", shown);
                Assert.Contains("button CategoryButton#6 \"Water\"", shown);
                Assert.Equal(2, access.AccessCategoryManifests.Count);
                Assert.Equal("Harbour", Assert.Single(access.AccessCategoryManifests.Find(c => c.Name == "Water").Cases).Name);
            }
        }

        [Fact]
        public void ErrorsWhileCategoriesLoadReturnToLoginWithTheirMessage()
        {
            using (var app = new TestApp())
            {
                app.LogIn();
                var access = ServiceLocator.UserAccessService;
                var view = TestApp.Find<CategoryView>();
                var cases = new[]
                {
                    // An unknown token.
                    (access.ProjectWebAddress, "Login expired. / Please log in again."),
                    // The access server not reachable.
                    ("http://127.0.0.1:" + Backend.FreePort() + "/", "No internet connection detected. / Please connect to the internet."),
                    // The stand-in answers an unknown function (here none: it goes into the query) with an empty reply.
                    (access.ProjectWebAddress + "?", "No response from Access Server. Do you have internet?"),
                };
                foreach (var (address, message) in cases)
                {
                    access.ProjectWebAddress = address;
                    access.Token = new AccessToken { Token = "unknown" };
                    // Show reloads the categories with the bad address and token, and every
                    // failure must send the app back to the login form with its own message.
                    view.Show();
                    var shown = app.Run("", message);
                    Assert.Contains("text Message: " + message, shown);
                    Assert.Contains("input Email", shown);
                    Assert.DoesNotContain("CategoryButton", shown);
                }
            }
        }
    }
}
