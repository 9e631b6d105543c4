/*
 * Data holders for a multi-use pass. A pass holds a code, a validity flag, a stamp total and its
 * list of stamps. Each stamp derives its status text and color from whether stampedBy is empty,
 * and takes its icon glyph from iconName.
 */
using System;
using System.Collections.Generic;

namespace ObdeTra
{
    public class MultipleAccessPass
    {
      public int totalStamps { get; set; }
        public List<MultipleAccessPassStamp> stamps { get; set; }
        public string code { get; set; }
        public bool isValid { get; set; }

        public MultipleAccessPass(int totalStamps, List<MultipleAccessPassStamp> stamps, string code, bool isValid)
        {
            this.totalStamps = totalStamps;
            this.stamps = stamps;
            this.code = code;
            this.isValid = isValid;
        }
    }
    public class MultipleAccessPassStamp
    {
        public string icon { get; set; }
        public string iconName { get; set; }
        public string number { get; set; }
        public string stampedBy { get; set; }
        public string status { get; set; }
        public string date { get; set; }
        public MultipleAccessPassStamp(int number, string iconName ,string status, string date, string stamped_by)
        {
            // The number is kept as text for display, so 3 becomes "3".
            this.number = number.ToString();
            this.status = status;
            this.stampedBy = stamped_by;
            // Only the part before the first '/' is kept: "a/b" gives "a", and a date with no '/'
            // is kept whole.
            this.date = date.Split('/')[0];
            this.iconName = iconName;
            // iconName keeps the key, while icon holds the content returned for that key by
            // ManaIconFont.
            this.icon =  ObdeTra.Helpers.ManaIconFont.getContentForIcon(iconName);
        }
        

        public string StatusText {
            get {
                string status = "";
                // A null stampedBy also differs from "", so it takes this branch as well.
                if (stampedBy != "")
                {
                    status = "Afgestempeld op "+date+ " door " + stampedBy;
                }
                return status;
            }
                
            }
        public Color Color
        {
            get { 
                var color = "#03a603";
                // This uses the same test as StatusText, so the color changes exactly when the
                // status text appears.
                if (stampedBy != "")
                {
                    color = "#ad0000";
                }
                return Color.FromArgb(color);
            }
        }

    }

   
}
