using System;
using System.Threading;

namespace NetTools
{
	/// <summary>
	/// Tells the language of the current UI culture.
	/// </summary>
	public class Tools
	{
		public static bool IsLangKorean()
		{
			return IsLang("ko");
		}
		public static bool IsLangJapanese()
		{
			return IsLang("ja");
		}
		public static bool IsLangChinese()
		{
			return IsLang("zh");
		}
		static bool IsLang(string szLanguage)
		{
			return Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName == szLanguage;
		}
	}
}
