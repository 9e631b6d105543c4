// The start of the phone stand-in: the app starts, then each line of standard input is a command, and the
// screen is printed after each. "--offline" starts the phone with no network.
namespace Phone;

static class Program
{
    static int Main(string[] args)
    {
        var preferences = Environment.GetEnvironmentVariable("PHONE_PREFERENCES")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".obdetra-phone", "preferences.json");
        try
        {
            var phone = Phone.Start(preferences, !args.Contains("--offline"));
            Console.Write(phone.Screen());
            for (var line = Console.ReadLine(); line != null && line.Trim() != "quit"; line = Console.ReadLine())
            {
                Console.WriteLine("> " + line);
                Console.Write(phone.Do(line));
            }
            return 0;
        }
        catch (AppCrashedException crash)
        {
            Console.WriteLine(crash.Message);
            return 1;
        }
    }
}
