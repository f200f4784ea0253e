using System;
using System.Configuration;
using System.Globalization;
using System.Threading;

namespace AutoLibLocal
{
	/// <summary>
	/// Applies the language chosen in the program's settings.
	/// </summary>
	public class LanguageTool
	{
		/// <summary>
		/// Sets the UI culture of the current thread to the appSettings key "Language";
		/// an empty or missing value keeps the system's culture.
		/// </summary>
		public static void ChangeUICulture()
		{
			string szLanguage = ConfigurationManager.AppSettings["Language"];
			if(szLanguage != null && szLanguage.Length > 0)
			{
				Thread.CurrentThread.CurrentUICulture = new CultureInfo(szLanguage);
			}
		}
	}
}
