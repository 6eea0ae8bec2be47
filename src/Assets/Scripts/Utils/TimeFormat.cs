/*
 * Formats a second count as localized days, hours, minutes and seconds, dropping the fraction and
 * leaving out parts that are zero or not needed.
 */
using I2.Loc;

namespace Assets.Scripts.Utils {
	public static class TimeFormat {		
		public static string Format(double secondsDouble) {
			var seconds = (int) secondsDouble;
			var hours = seconds/3600;
			var days = hours/24;
			
			var restHours = hours%24;
			
			var minutes = (seconds%3600)/60;
			var restSeconds = (seconds%3600)%60;
			
			string res = string.Empty;
			
			if (days>0)
				res += days + LocalizationManager.GetTranslation("d") + " ";
			
			res += restHours == 0 ? string.Empty : restHours + LocalizationManager.GetTranslation("h") + " ";
			
			// Minutes show only below one day and not when zero. Seconds show only below one hour
			// with at most 3 minutes. E.g. 125 gives "2m 5s", and 3725 gives "1h 2m ".
			if (days == 0)
				res += restHours == 0 && minutes == 0 || restHours>0 && minutes == 0 ? string.Empty : minutes + LocalizationManager.GetTranslation("m") + " ";

			if (hours <= 0 && minutes <=3)
				res += restSeconds + LocalizationManager.GetTranslation("s");
			
			return res;
		}
	}
}
