/*
 * Holds a game night as read from the server, plus display properties that derive the status text,
 * the background colour and the font colour from isOpen and applicationStatus. getApplications and
 * getSchedule fill the two lists from the server. NewApplicationAmountText reads Applications, so
 * it counts zero until getApplications has run. A schedule item shows a judge green when scheduled
 * and gray otherwise.
 */
using ObdeTra.Lib;

namespace ObdeTra.Model
{
    /// <summary>A game night as the server gives it, with the logged-in user's own sign-up.</summary>
    public class Gamenight
    {
        public int id { get; set; }
        public string Name { get; set; } = "";
        public string ImageUrl { get; set; } = "";
        public bool isOpen { get; set; }
        /// <summary>"pending", "accepted" or "rejected"; null when the user has not signed up.</summary>
        public string? applicationStatus { get; set; }
        public List<GamenightApplication> Applications { get; set; } = new List<GamenightApplication>();
        public List<GamenightScheduleItem> Schedule { get; set; } = new List<GamenightScheduleItem>();

        /// <summary>
        /// Open for sign-up only while the night is open and the user has no sign-up yet, so a user
        /// whose sign-up was rejected can't apply again either.
        /// </summary>
        public bool canApply => isOpen && applicationStatus == null;
        public bool cantApply => !canApply;

        /// <summary>
        /// The sign-up status wins over openness: a pending sign-up on a closed night still shows
        /// the pending text, and isOpen decides only when there is no sign-up.
        /// </summary>
        public string StatusText => applicationStatus switch
        {
            "pending" => "Aangemeld, wacht op bevestiging",
            "accepted" => "Aanmelding bevestigd",
            "rejected" => "Aanmelding afgewezen",
            _ => isOpen ? "Aanmelden kan nog" : "Aanmelden gesloten",
        };

        /// <summary>
        /// Status is checked first, so a user who signed up for a night that has since closed gets
        /// the already-signed-up message.
        /// </summary>
        public string CantApplyMessage => applicationStatus != null ? "Je bent al aangemeld voor deze avond." : "De aanmelding voor deze avond is gesloten.";

        public Color Color => Color.FromArgb(applicationStatus switch
        {
            "pending" => "#e69500",
            "accepted" => "#03a603",
            "rejected" => "#ad0000",
            _ => isOpen ? "#9b00ff" : "#808080",
        });

        /// <summary>
        /// Black only on the orange pending background, and white on every other colour.
        /// </summary>
        public Color FontColor => applicationStatus == "pending" ? Colors.Black : Colors.White;

        /// <summary>The count of pending sign-ups, after getApplications.</summary>
        public string NewApplicationAmountText => $"Nieuwe aanmeldingen: {Applications.Count(application => application.status == "pending")}";

        /// <summary>
        /// Replaces the whole list instead of merging into it. Gamenight raises no property-change
        /// notifications, so a bound view only sees the new list when it reads the property again.
        /// </summary>
        public async Task getApplications() => Applications = await new NorvaTiaApiClient().getApplications(id);

        public async Task getSchedule() => Schedule = await new NorvaTiaApiClient().getSchedule(id);
    }

    /// <summary>A judge on a game night's schedule.</summary>
    public class GamenightScheduleItem
    {
        public string name { get; set; } = "";
        public bool is_scheduled { get; set; }
        public Color item_color => is_scheduled ? Colors.Green : Colors.Gray;
    }
}
