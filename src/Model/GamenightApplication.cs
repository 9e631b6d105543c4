/*
 * Holds one sign-up as admins see it, with its colours and the availability of the accept and
 * reject buttons all derived from status. Accept and Reject send the decision to the server but
 * leave status unchanged here, so the caller must load the applications again to see the new
 * state.
 */
using ObdeTra.Lib;

namespace ObdeTra.Model
{
    /// <summary>One sign-up for a game night, as admins see it.</summary>
    public class GamenightApplication
    {
        public int id { get; set; }
        public string name { get; set; } = "";
        public string email { get; set; } = "";
        /// <summary>"pending", "accepted" or "rejected".</summary>
        public string status { get; set; } = "";

        public bool isAccepted => status == "accepted";
        public bool isRejected => status == "rejected";
        /// <summary>
        /// A pending sign-up can be both accepted and rejected, an accepted one can still be
        /// rejected, and a rejected one can still be accepted.
        /// </summary>
        public bool canBeAcceptedByApp => !isAccepted;
        public bool canBeRejectedByApp => !isRejected;

        public Color Color => Color.FromArgb(isAccepted ? "#03a603" : isRejected ? "#ad0000" : "#e69500");
        public Color FontColor => isAccepted || isRejected ? Colors.White : Colors.Black;

        public Task<bool> Accept() => new NorvaTiaApiClient().acceptApplication(id);

        public Task<bool> Reject() => new NorvaTiaApiClient().rejectApplication(id);
    }
}
