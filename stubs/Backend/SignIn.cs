// Stand-in for the sign-in (identity) service under Paths.CynotixId: native traditional login,
// registration and access-token refresh. Users are seeded from data.json; registered users and
// issued tokens are kept in the backend state (State.cs); errors carry the numeric codes the app's sign-in client branches on (code > 0 = error,
// 390 = invalid form fields with messages).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Brirolin.Backend
{
    public class UserData
    {
        public string Email { get; set; }
        public string Password { get; set; }
        public string GivenName { get; set; }
        public string FamilyName { get; set; }
        public string DisplayName { get; set; }
        public string Zip { get; set; }
        public string County { get; set; }
        public int Id { get; set; }
    }

    public class SignIn
    {
        public const int InvalidToken = 11;
        public const int ExpiredToken = 12;
        public static TimeSpan TokenLifetime = TimeSpan.FromHours(1);

        private readonly BackendState _state;
        private readonly Dictionary<string, UserData> _users;
        private readonly Dictionary<string, TokenData> _tokens;

        public SignIn(BackendData data, BackendState state)
        {
            _state = state;
            _tokens = state.Tokens;
            _users = data.Users.ToDictionary(u => u.Email.ToLowerInvariant());
            var id = 1;
            foreach (var user in _users.Values)
                user.Id = id++;
            foreach (var user in state.Users)
                _users[user.Email.ToLowerInvariant()] = user;
        }

        /// <summary>
        /// The e-mail the token was issued to, or null with code 11 (unknown) or 12 (expired).
        /// </summary>
        public string CheckToken(string token, out int code)
        {
            lock (_state)
            {
                code = InvalidToken;
                if (string.IsNullOrEmpty(token) || !_tokens.TryGetValue(token, out var entry))
                    return null;
                code = ExpiredToken;
                if (entry.Expires < DateTimeOffset.UtcNow)
                    return null;
                code = 0;
                return entry.Email;
            }
        }

        private string Issue(string email, string secret)
        {
            var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
            lock (_state)
            {
                _tokens[token] = new TokenData { Email = email, Secret = secret, Expires = DateTimeOffset.UtcNow + TokenLifetime };
                _state.Save();
            }
            return token;
        }

        private static IResult Error(int code, string error, string description, object invalidFields = null)
        {
            return Program.Json(new { stat = "error", code, error, error_description = description, request_id = Guid.NewGuid().ToString("N"), invalid_fields = invalidFields });
        }

        private static IResult Success(string token, UserData user)
        {
            return Program.Json(new
            {
                stat = "ok",
                access_token = token,
                capture_user = new
                {
                    id = user.Id,
                    email = user.Email,
                    givenName = user.GivenName,
                    familyName = user.FamilyName,
                    displayName = user.DisplayName,
                    primaryAddress = new { zip = user.Zip, countyCode = user.County },
                    profiles = Array.Empty<object>(),
                    photos = Array.Empty<object>(),
                    statuses = Array.Empty<object>(),
                    box = Array.Empty<object>(),
                },
            });
        }

        public void Map(WebApplication app)
        {
            app.MapPost("/jr/oauth/auth_native_traditional", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                var email = form["traditionalSignIn_emailAddress"].ToString().Trim();
                var password = form["traditionalSignIn_password"].ToString();
                if (email.Length == 0 || password.Length == 0)
                    return Error(100, "missing_argument", "email address and password are required");
                UserData user;
                lock (_state)
                    _users.TryGetValue(email.ToLowerInvariant(), out user);
                if (user == null || user.Password != password)
                    return Error(210, "invalid_credentials", "Incorrect username or password.");
                return Success(Issue(user.Email, form["refresh_secret"]), user);
            });

            app.MapPost("/jr/oauth/register_native_traditional", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                string Field(params string[] keys) => keys.Select(k => form[k].ToString().Trim()).FirstOrDefault(v => v.Length > 0);
                var user = new UserData
                {
                    Email = Field("traditionalRegistration_emailAddress") ?? "",
                    Password = form["traditionalRegistration_password"].ToString(),
                    GivenName = Field("traditionalRegistration_firstName"),
                    FamilyName = Field("traditionalRegistration_lastName"),
                    DisplayName = Field("traditionalRegistration_displayName", "displayName"),
                    Zip = Field("traditionalRegistration_zip", "traditionalRegistration_eircode"),
                    County = Field("countyCode"),
                };
                var invalid = new Dictionary<string, string[]>();
                lock (_state)
                {
                    if (!user.Email.Contains('@'))
                        invalid["traditionalRegistration_emailAddress"] = new[] { "Please enter a valid email address." };
                    else if (_users.ContainsKey(user.Email.ToLowerInvariant()))
                        invalid["traditionalRegistration_emailAddress"] = new[] { "Email address is already in use." };
                    if (user.Password.Length < 6)
                        invalid["traditionalRegistration_password"] = new[] { "Passwords must be at least 6 characters." };
                    else if (user.Password != form["traditionalRegistration_passwordConfirm"].ToString())
                        invalid["traditionalRegistration_passwordConfirm"] = new[] { "Passwords don't match." };
                    if (string.IsNullOrEmpty(user.GivenName))
                        invalid["traditionalRegistration_firstName"] = new[] { "First name is required." };
                    if (invalid.Count > 0)
                        return Error(390, "invalid_form_fields", "Some form fields are invalid.", invalid);
                    user.Id = _users.Count + 1;
                    _users[user.Email.ToLowerInvariant()] = user;
                    _state.Users.Add(user);
                }
                Console.WriteLine($"Registered {user.Email}");
                return Success(Issue(user.Email, form["refresh_secret"]), user);
            });

            app.MapPost("/jr/oauth/refresh_access_token", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                var token = form["access_token"].ToString();
                var date = form["date"].ToString();
                TokenData entry;
                lock (_state)
                {
                    if (!_tokens.TryGetValue(token, out entry))
                        return Error(414, "access_token_invalid", "The access token is not known.");
                }
                var key = Encoding.ASCII.GetBytes(entry.Secret ?? "");
                var expected = Convert.ToBase64String(HMACSHA1.HashData(key, Encoding.ASCII.GetBytes($"refresh_access_token\n{date}\n{token}\n")));
                if (expected != form["signature"].ToString())
                    return Error(403, "invalid_signature", "The refresh signature does not match.");
                var newToken = Issue(entry.Email, entry.Secret);
                lock (_state)
                {
                    _tokens.Remove(token);
                    _state.Save();
                }
                return Program.Json(new { stat = "ok", access_token = newToken, expires_in = (int)TokenLifetime.TotalSeconds });
            });
        }
    }
}
