/*
 * User profile model with an attached year pass. Current reads the profile from app preferences
 * under the key "UserProfile". If the key is absent, it falls back to a profile with id "0" and a
 * zero year-pass timestamp. Yearpass turns a Unix-seconds timestamp into a DateTime and counts the
 * pass as valid until that moment has passed.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using System;
using System.Collections.Generic;

namespace ObdeTra
{
    public class UserProfile
	{
		public string id;
		public string name;
		public int birthday_day;
		public int birthday_month;
		public Boolean hasAccessPass { get; set; }
		public string guild;
		public string wizards_account_email;
		public Yearpass yearpass;
		public Boolean isAdmin;
		public Dictionary<string, Object> playerStatus { get; set; }
        public static UserProfile Current
        {
            get
            {
				return Preferences.Default.Get("UserProfile", new UserProfile("0", "",0,0, "", "",0, false));
            }
           
        }

		/// <summary>
		/// This overload leaves isAdmin false and creates a year pass with timestamp 0, which
		/// isValid reports as expired.
		/// </summary>
		public UserProfile(string id, string name, int birthday_day = 0, int birthday_month = 0, string guild = "", string wizards_account_email = "" )
		{
			this.id = id;
			this.name = name;
			this.birthday_day = birthday_day;
			this.birthday_month = birthday_month;
			this.guild = guild;
			this.wizards_account_email = wizards_account_email;
			this.yearpass = new Yearpass(0);
		}

		public UserProfile(string id, string name, int birthday_day, int birthday_month, string guild, string wizards_account_email, int yearpass_valid_till, bool isAdmin)
		{
			this.id = id;
			this.name = name;
			this.birthday_day = birthday_day;
			this.birthday_month = birthday_month;
			this.guild = guild;
			this.wizards_account_email = wizards_account_email;
			this.yearpass = new Yearpass(yearpass_valid_till);
			this.isAdmin = isAdmin;
		}
		
        


    }
	public class Yearpass
	{
		public DateTime valid_till;

		public Yearpass(int valid_till_timestamp)
		{
			// The timestamp is in seconds since the Unix epoch, so 0 gives the epoch itself.
			var dateTime = DateTimeOffset.FromUnixTimeSeconds(valid_till_timestamp);
			// DateTime drops the offset, which is zero here, so the value stays in UTC.
			DateTime value = dateTime.DateTime;
			this.valid_till = value;
		}

		public Boolean isValid() {
            DateTime now = DateTime.UtcNow;
			// valid_till holds UTC time, so it is compared with UtcNow.
			return this.valid_till >= now;
		}

		
	}
}
