// Stand-in for the access-control server (a sign-in service): form POSTs to <address><function>, JSON array replies.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;

namespace Servers
{
    public sealed class AccessControlServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly List<User> _users;
        private readonly ConcurrentDictionary<string, User> _tokens = new ConcurrentDictionary<string, User>();

        public AccessControlServer(string usersJsonPath, int port = 0) : this(ReadUsers(File.ReadAllText(usersJsonPath)), port)
        {
        }

        private AccessControlServer(List<User> users, int port)
        {
            _users = users;
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }

            Address = "http://127.0.0.1:" + port + "/";
            _listener.Prefixes.Add(Address);
            _listener.Start();
            Task.Run(Serve);
        }

        /// <summary>"http://127.0.0.1:&lt;port&gt;/"; the app's ProjectWebAddress.</summary>
        public string Address { get; }

        public static AccessControlServer FromJson(string usersJson, int port = 0)
        {
            return new AccessControlServer(ReadUsers(usersJson), port);
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private static List<User> ReadUsers(string json)
        {
            return JsonSerializer.Deserialize<UsersFile>(json).Users;
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }

                try
                {
                    string body;
                    using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    {
                        body = await reader.ReadToEndAsync();
                    }

                    var reply = Answer(context.Request.Url.AbsolutePath.TrimEnd('/').Split('/').Last(), HttpUtility.ParseQueryString(body));
                    var bytes = Encoding.UTF8.GetBytes(reply == null ? "" : JsonSerializer.Serialize(reply));
                    context.Response.StatusCode = reply == null ? 404 : 200;
                    context.Response.ContentType = "application/json";
                    context.Response.ContentLength64 = bytes.Length;
                    await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
                catch (Exception)
                {
                    context.Response.Abort();
                }
            }
        }

        private object[] Answer(string function, System.Collections.Specialized.NameValueCollection form)
        {
            if (function == "gettoken")
            {
                var user = _users.FirstOrDefault(u => string.Equals(u.Email, form["email"], StringComparison.OrdinalIgnoreCase) && u.Password == form["password"]);
                if (user == null)
                {
                    return Error("Bad Email or password");
                }

                var token = Guid.NewGuid().ToString("N");
                _tokens[token] = user;
                return new object[] { new { Token = token } };
            }

            if (function != "getcategories" && function != "getcases" && function != "checkcaseaccess")
            {
                return null;
            }

            if (form["token"] == null || !_tokens.TryGetValue(form["token"], out var holder))
            {
                return Error("Token expired");
            }

            var category = form["categoryname"] ?? "";
            holder.Grants.TryGetValue(category, out var cases);
            switch (function)
            {
                case "getcategories":
                    return holder.Grants.Count == 0
                        ? Error("No accessible categories")
                        : holder.Grants.Keys.Select(name => (object)new { Name = name, Path = "Categories/" + name + "/" }).ToArray();
                case "getcases":
                    return cases == null || cases.Count == 0
                        ? Error("No accessible cases in category")
                        : cases.Select(name => (object)new { Name = name, Category = category, Path = "Categories/" + category + "/Cases/" + name + "/" }).ToArray();
                default:
                    var caseName = form["casename"];
                    return cases != null && cases.Contains(caseName)
                        ? new object[] { new { hasAccess = true } }
                        : Error("Case " + caseName + " not accessible");
            }
        }

        private static object[] Error(string text)
        {
            return new object[] { new { Error = text } };
        }

        private sealed class UsersFile
        {
            public List<User> Users { get; set; }
        }

        private sealed class User
        {
            public string Email { get; set; }
            public string Password { get; set; }
            public Dictionary<string, List<string>> Grants { get; set; } = new Dictionary<string, List<string>>();
        }
    }
}
