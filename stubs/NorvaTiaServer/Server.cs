// Stand-in for the club's server, which can't be had: an ASP.NET Core minimal API on the --urls given,
// its state in memory, seeded from seed.json beside it. Tokens live in memory too: a restart logs
// everyone out.
using System.Text.Json;

namespace NorvaTiaServer;

public record User(int Id, string Name, string Email, string Password, bool IsAdmin, string Guild, int BirthdayDay, int BirthdayMonth, string WizardsAccountEmail, int YearpassValidTill);
public record Stamp(string Icon)
{
    public string Date { get; set; } = "";
    public string StampedBy { get; set; } = "";
}
public record AccessPass(string Code, int Owner, bool Valid, List<Stamp> Stamps);
public record Judge(string Name, bool IsScheduled);
public record Gamenight(int Id, string Name, string ImageUrl, bool Open, List<Judge> Schedule);
public record Application(int Id, int Gamenight, int User)
{
    public string Status { get; set; } = "pending";
}
public record NotificationSettings(bool Enabled, List<string> Formats, string DeviceToken);
public record Club(List<User> Users, List<AccessPass> AccessPasses, List<Gamenight> Gamenights, List<Application> Applications,
    Dictionary<string, string> Formats, Dictionary<int, NotificationSettings> Notifications);
public record Login(string Email, string Password);
public record NotificationsPost(bool Enabled, Dictionary<string, bool> Settings, string DeviceToken);

public static class Server
{
    static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web) { PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower };

    public static void Main(string[] args) => Create(args).Run();

    public static WebApplication Create(string[] args)
    {
        var builder = WebApplication.CreateSlimBuilder(args);
        builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
        builder.Services.ConfigureHttpJsonOptions(options => options.SerializerOptions.PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower);
        var app = builder.Build();
        var club = JsonSerializer.Deserialize<Club>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")), Json)!;
        var tokens = new Dictionary<string, User>();

        User? Caller(HttpContext context)
        {
            lock (club)
            {
                return tokens.GetValueOrDefault(context.Request.Headers.Authorization.ToString().Replace("Bearer ", ""));
            }
        }

        var api = app.MapGroup("/api");
        api.MapPost("/login", (Login login) =>
        {
            lock (club)
            {
                var user = club.Users.FirstOrDefault(user => user.Email == login.Email && user.Password == login.Password && login.Password != "");
                if (user == null)
                {
                    return Results.Unauthorized();
                }
                var token = Guid.NewGuid().ToString("N");
                tokens[token] = user;
                return Results.Ok(new { Token = token });
            }
        });

        // Every other call needs a token; some need an admin's.
        var member = api.MapGroup("").AddEndpointFilter(async (context, next) =>
            Caller(context.HttpContext) == null ? Results.Unauthorized() : await next(context));
        var admin = member.MapGroup("").AddEndpointFilter(async (context, next) =>
            Caller(context.HttpContext)!.IsAdmin ? await next(context) : Results.StatusCode(StatusCodes.Status403Forbidden));

        member.MapGet("/user", (HttpContext context) =>
        {
            var me = Caller(context)!;
            lock (club)
            {
                return new
                {
                    me.Id, me.Name, me.BirthdayDay, me.BirthdayMonth, me.Guild, me.WizardsAccountEmail, me.YearpassValidTill, me.IsAdmin,
                    HasAccessPass = club.AccessPasses.Any(pass => pass.Owner == me.Id),
                };
            }
        });

        member.MapGet("/gamenights", (HttpContext context) =>
        {
            var me = Caller(context)!;
            lock (club)
            {
                return club.Gamenights.Select(night => new
                {
                    night.Id, night.Name, night.ImageUrl, IsOpen = night.Open,
                    ApplicationStatus = club.Applications.FirstOrDefault(application => application.Gamenight == night.Id && application.User == me.Id)?.Status,
                }).ToList();
            }
        });

        // Signing up: refused when the user has a sign-up for that night already, or the night is closed.
        member.MapPost("/gamenights/{id:int}/applications", (int id, HttpContext context) =>
        {
            var me = Caller(context)!;
            lock (club)
            {
                var night = club.Gamenights.FirstOrDefault(night => night.Id == id);
                if (night == null)
                {
                    return Results.NotFound();
                }
                if (!night.Open || club.Applications.Any(application => application.Gamenight == id && application.User == me.Id))
                {
                    return Results.Conflict();
                }
                club.Applications.Add(new Application(club.Applications.Select(application => application.Id).DefaultIfEmpty().Max() + 1, id, me.Id));
                return Results.Ok();
            }
        });

        admin.MapGet("/gamenights/{id:int}/applications", (int id) =>
        {
            lock (club)
            {
                return club.Applications.Where(application => application.Gamenight == id)
                    .Join(club.Users, application => application.User, user => user.Id, (application, user) => new { application.Id, user.Name, user.Email, application.Status })
                    .ToList();
            }
        });

        IResult Decide(int id, string status)
        {
            lock (club)
            {
                var application = club.Applications.FirstOrDefault(application => application.Id == id);
                if (application == null)
                {
                    return Results.NotFound();
                }
                application.Status = status;
                return Results.Ok();
            }
        }
        admin.MapPost("/applications/{id:int}/accept", (int id) => Decide(id, "accepted"));
        admin.MapPost("/applications/{id:int}/reject", (int id) => Decide(id, "rejected"));

        admin.MapGet("/gamenights/{id:int}/schedule", (int id) =>
        {
            var night = club.Gamenights.FirstOrDefault(night => night.Id == id);
            return night == null ? Results.NotFound() : Results.Ok(night.Schedule);
        });

        // An empty code means the caller's own punch card.
        member.MapGet("/accesspass", (string? code, HttpContext context) =>
        {
            var me = Caller(context)!;
            lock (club)
            {
                var pass = club.AccessPasses.FirstOrDefault(pass => string.IsNullOrEmpty(code) ? pass.Owner == me.Id : pass.Code == code);
                if (pass == null)
                {
                    return Results.NotFound();
                }
                return Results.Ok(new
                {
                    pass.Code, TotalStamps = pass.Stamps.Count, IsValid = pass.Valid,
                    Stamps = pass.Stamps.Select((stamp, index) => new
                    {
                        Number = index + 1, stamp.Icon, Status = stamp.StampedBy == "" ? "open" : "stamped", stamp.Date, stamp.StampedBy,
                    }),
                });
            }
        });

        // Stamping marks the first open stamp with the admin's name and the date; refused when the card is
        // unknown, not valid or full.
        admin.MapPost("/accesspass/stamp", (string? code, HttpContext context) =>
        {
            var me = Caller(context)!;
            lock (club)
            {
                var pass = club.AccessPasses.FirstOrDefault(pass => pass.Code == code);
                if (pass == null)
                {
                    return Results.NotFound();
                }
                var stamp = pass.Stamps.FirstOrDefault(stamp => stamp.StampedBy == "");
                if (!pass.Valid || stamp == null)
                {
                    return Results.Conflict();
                }
                stamp.StampedBy = me.Name;
                stamp.Date = DateTime.Now.ToString("dd-MM-yyyy/HH:mm");
                return Results.Ok();
            }
        });

        member.MapGet("/formats", () => club.Formats);

        member.MapGet("/notifications", (HttpContext context) =>
        {
            var me = Caller(context)!;
            lock (club)
            {
                var settings = club.Notifications.GetValueOrDefault(me.Id, new NotificationSettings(false, [], ""));
                var answer = club.Formats.Keys.ToDictionary(format => "subscribed_for_" + format, settings.Formats.Contains);
                answer["enabled"] = settings.Enabled;
                return answer;
            }
        });

        member.MapPost("/notifications", (NotificationsPost post, HttpContext context) =>
        {
            var me = Caller(context)!;
            lock (club)
            {
                var formats = club.Formats.Keys.Where(format => post.Settings.GetValueOrDefault("subscribed_for_" + format)).ToList();
                club.Notifications[me.Id] = new NotificationSettings(post.Enabled, formats, post.DeviceToken);
                return Results.Ok();
            }
        });

        return app;
    }
}
