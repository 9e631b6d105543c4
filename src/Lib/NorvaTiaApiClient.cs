/*
 * Wraps the club server's JSON-over-HTTP API, and every request is built in send against the base
 * address plus "api/". Each request carries the bearer token kept in preferences. AuthenticateApi
 * has to run first to store that token, and a failed login stores an empty one, so later calls go
 * out with an empty bearer value. Reads go through get and throw on any failure, while writes go
 * through post and report a refusal as false. The server's records are mapped onto the app's model
 * types.
 */
using System.Net.Http.Json;
using System.Text.Json;
using ObdeTra.Model;

namespace ObdeTra.Lib
{
    /// <summary>
    /// Talks to the club's server over HTTP with JSON. The server's address comes from the environment
    /// variable NORVATIA_API_URL; the token from the login is kept as preference "api_token".
    /// </summary>
    public class NorvaTiaApiClient
    {
        /// <summary>
        /// Static and shared by every instance, since the models create a new client for each call.
        /// It holds no per-request state because send sets the headers on each request.
        /// </summary>
        private static readonly HttpClient http = new HttpClient();
        /// <summary>
        /// Web defaults make property matching case-insensitive, and snake_case naming turns
        /// YearpassValidTill into yearpass_valid_till, both in request bodies and when reading
        /// responses.
        /// </summary>
        private static readonly JsonSerializerOptions json = new JsonSerializerOptions(JsonSerializerDefaults.Web) { PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower };
        /// <summary>
        /// Read once per instance, and the fixed fallback is used when the variable is unset. The
        /// trailing slash matters: new Uri(base, "api/user") appends to the path instead of
        /// replacing its last segment.
        /// </summary>
        private readonly Uri baseAddress = new Uri(Environment.GetEnvironmentVariable("NORVATIA_API_URL") ?? "https://api.norvatia.example/");

        /// <summary>
        /// Private wire shapes read with the snake_case options, so the public methods hand out
        /// only model types.
        /// </summary>
        private record UserData(int Id, string Name, int BirthdayDay, int BirthdayMonth, string Guild, string WizardsAccountEmail, int YearpassValidTill, bool IsAdmin, bool HasAccessPass);
        private record AccessPassData(string Code, int TotalStamps, bool IsValid, List<StampData> Stamps);
        private record StampData(int Number, string Icon, string Status, string Date, string StampedBy);

        /// <summary>Logs in; the token is kept, or cleared when the login fails.</summary>
        public async Task<bool> AuthenticateApi(string email, string password)
        {
            // Starts empty so that every failure path, whether a refused status or an unreachable
            // server, stores an empty token and returns false.
            string token = "";
            try
            {
                var response = await send(HttpMethod.Post, "login", new { email, password });
                if (response.IsSuccessStatusCode)
                {
                    // Expects a body like {"token": "..."}, and a null token value counts as a
                    // failed login.
                    token = (await response.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("token").GetString() ?? "";
                }
            }
            catch (HttpRequestException)
            {
            }
            // Written on failure too, overwriting any earlier token, so a failed login also logs
            // the previous user out.
            Preferences.Default.Set("api_token", token);
            return token != "";
        }

        /// <summary>Whether the kept token is still good; stores "is_admin" for the shell on the way.</summary>
        public async Task<bool> validateLoginStatus()
        {
            // No request is made without a token, and the empty string is the logged-out marker
            // that AuthenticateApi stores.
            if (Preferences.Default.Get("api_token", "") == "")
            {
                return false;
            }
            try
            {
                // Any non-success status, such as 401 for a token the server no longer knows,
                // makes get throw HttpRequestException, which is caught below as logged out.
                var user = await get<UserData>("user");
                // Stored as the string "1" or "0", not as a bool.
                Preferences.Default.Set("is_admin", user.IsAdmin ? "1" : "0");
                return true;
            }
            catch (HttpRequestException)
            {
                return false;
            }
        }

        /// <summary>
        /// Unlike validateLoginStatus, this lets HttpRequestException reach the caller. The numeric
        /// id becomes a string for UserProfile, and hasAccessPass is set apart from the
        /// constructor.
        /// </summary>
        public async Task<UserProfile> getLoggedinUser()
        {
            var user = await get<UserData>("user");
            return new UserProfile(user.Id.ToString(), user.Name, user.BirthdayDay, user.BirthdayMonth, user.Guild, user.WizardsAccountEmail, user.YearpassValidTill, user.IsAdmin)
            {
                hasAccessPass = user.HasAccessPass
            };
        }

        /// <summary>
        /// Deserialized straight into the model Gamenight, so the JSON keys must match its property
        /// names under snake_case: isOpen is read from is_open and ImageUrl from image_url.
        /// </summary>
        public Task<List<Gamenight>> getGameNights() => get<List<Gamenight>>("gamenights");

        /// <summary>
        /// Gives false when the server refuses, but a network failure is not caught here and throws
        /// HttpRequestException from SendAsync.
        /// </summary>
        public Task<bool> applyForGamenight(int id) => post($"gamenights/{id}/applications");

        /// <summary>
        /// A refused request throws instead of giving an empty list.
        /// </summary>
        public Task<List<GamenightApplication>> getApplications(int gamenightId) => get<List<GamenightApplication>>($"gamenights/{gamenightId}/applications");

        public Task<bool> acceptApplication(int id) => post($"applications/{id}/accept");

        public Task<bool> rejectApplication(int id) => post($"applications/{id}/reject");

        public Task<List<GamenightScheduleItem>> getSchedule(int gamenightId) => get<List<GamenightScheduleItem>>($"gamenights/{gamenightId}/schedule");

        /// <summary>An empty code gives the caller's own punch card.</summary>
        public async Task<MultipleAccessPass> getMultipleAccessPass(string code)
        {
            // Escaping keeps a scanned code such as "a b&c" as one query value, sent as a%20b%26c.
            var pass = await get<AccessPassData>("accesspass?code=" + Uri.EscapeDataString(code));
            // The stamps keep the server's order and numbering, and Status and Date pass through
            // as plain strings.
            var stamps = pass.Stamps.Select(stamp => new MultipleAccessPassStamp(stamp.Number, stamp.Icon, stamp.Status, stamp.Date, stamp.StampedBy)).ToList();
            return new MultipleAccessPass(pass.TotalStamps, stamps, pass.Code, pass.IsValid);
        }

        /// <summary>
        /// Escaped in the same way, and a refusal gives false instead of throwing.
        /// </summary>
        public Task<bool> postAddStamp(string code) => post("accesspass/stamp?code=" + Uri.EscapeDataString(code));

        /// <summary>The formats by key, with their names.</summary>
        public Task<Dictionary<string, string>> getFormats() => get<Dictionary<string, string>>("formats");

        /// <summary>"enabled" and "subscribed_for_KEY" for each format.</summary>
        public Task<Dictionary<string, bool>> getNotificationSettings() => get<Dictionary<string, bool>>("notifications");

        /// <summary>Sends the flags with this device's push token.</summary>
        public Task<bool> setNotificationSettings(bool enabled, Dictionary<string, object> settings) =>
            post("notifications", new { enabled, settings, deviceToken = Preferences.Default.Get("fcm_token", "") });

        /// <summary>
        /// Builds a fresh request on each call because a request message can't be sent twice. The
        /// token is read again from preferences each time, so a new login takes effect at once.
        /// </summary>
        private Task<HttpResponseMessage> send(HttpMethod method, string path, object? body = null)
        {
            var request = new HttpRequestMessage(method, new Uri(baseAddress, "api/" + path));
            request.Headers.Authorization = new("Bearer", Preferences.Default.Get("api_token", ""));
            if (body != null)
            {
                // The body uses the snake_case options, so the notification call's deviceToken
                // goes out as device_token.
                request.Content = JsonContent.Create(body, options: json);
            }
            return http.SendAsync(request);
        }

        /// <summary>Throws when the server can't be reached or refuses.</summary>
        private async Task<T> get<T>(string path)
        {
            // EnsureSuccessStatusCode turns any non-2xx status into HttpRequestException, so
            // callers meet a refusal and a network failure as the same exception.
            var response = (await send(HttpMethod.Get, path)).EnsureSuccessStatusCode();
            return (await response.Content.ReadFromJsonAsync<T>(json))!;
        }

        /// <summary>False when the server refuses.</summary>
        private async Task<bool> post(string path, object? body = null) => (await send(HttpMethod.Post, path, body)).IsSuccessStatusCode;
    }
}
