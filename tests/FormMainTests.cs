/*
 * Drives the registration window through private fields and methods reached by reflection, against
 * a dll and an ocx file made fresh for each test. xUnit builds a new instance per test, so the
 * constructor compiles the dll, writes the ocx and resets the static arguments, and Dispose
 * deletes both. Tests that change the thread's UI culture restore it themselves.
 */
using System;
using System.CodeDom.Compiler;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.CSharp;
using Microsoft.Win32;
using Xunit;

namespace RegisterNetDll.Tests
{
	/// <summary>
	/// Drives FormMain as CallMain builds it, on an ExcelReportData.dll and an .ocx that each test
	/// makes in the program's start-up folder. Run with stubs/ on PATH and MONO_IOMAP=all.
	/// </summary>
	public class FormMainTests : IDisposable
	{
		/// <summary>
		/// The [Guid] on the compiled class fixes its CLSID, so the registry test can open the key
		/// at this exact value.
		/// </summary>
		const string ClassGuid = "5E0C4A31-7B6D-4F2A-9C3E-1D8B2F6A4C70";
		string szDll = Path.Combine(Application.StartupPath, "ExcelReportData.dll");
		string szOcx = Path.Combine(Application.StartupPath, "ActiveX", "WebView2AcitveX.ocx");

		public FormMainTests()
		{
			CompilerParameters pParams = new CompilerParameters();
			pParams.OutputAssembly = szDll;
			// One public class with an implicit parameterless constructor, so registration treats
			// it as creatable.
			CompilerResults pResults = new CSharpCodeProvider().CompileAssemblyFromSource(pParams,
				"[System.Runtime.InteropServices.Guid(\"" + ClassGuid + "\")] public class ReportData { }");
			Assert.False(pResults.Errors.HasErrors);
			Directory.CreateDirectory(Path.GetDirectoryName(szOcx));
			File.WriteAllText(szOcx, "MZ stand-in control, exports DllRegisterServer");
			// sArgs is static and outlives each test; resetting it stops an earlier auto-mode test
			// from closing this test's window.
			FormMain.sArgs = new string[0];
		}
		public void Dispose()
		{
			File.Delete(szDll);
			// The recursive delete still works after a test has already removed the ocx.
			Directory.Delete(Path.GetDirectoryName(szOcx), true);
		}

		static object Field(FormMain pForm, string szName)
		{
			// GetField returns null for a wrong name, which surfaces as a NullReferenceException.
			return typeof(FormMain).GetField(szName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(pForm);
		}
		static bool RegisterAll(FormMain pForm)
		{
			return (bool)typeof(FormMain).GetMethod("RegisterAll", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(pForm, null);
		}
		static ListView.ListViewItemCollection Rows(FormMain pForm)
		{
			return ((ListView)Field(pForm, "m_list")).Items;
		}

		[Fact]
		public void WindowComesUpWithItsResources()
		{
			using(FormMain pForm = new FormMain())
			{
				ListView pList = (ListView)Field(pForm, "m_list");
				Assert.Equal(new[] { "File", "Result", "Message" }, pList.Columns.Cast<ColumnHeader>().Select(c => c.Text));
				Assert.Equal("Register", ((Button)Field(pForm, "buttonRegister")).Text);
				Assert.Equal("Close", ((Button)Field(pForm, "buttonClose")).Text);
				Assert.NotEqual("", pForm.Text);
				Assert.True(pList.Width > 0 && pForm.ClientSize.Height > pList.Bottom);
			}
		}

		[Fact]
		public void CloseClosesTheWindow()
		{
			FormMain pForm = new FormMain();
			pForm.Show();
			((Button)Field(pForm, "buttonClose")).PerformClick();
			// DoEvents pumps the pending close, and a form shown modeless with Show is disposed
			// when it closes.
			Application.DoEvents();
			Assert.True(pForm.IsDisposed);
		}

		[Fact]
		public void RegisterFillsASuccessRowForEachFileAndWritesTheClassKey()
		{
			// Deleting the key first, without throwing when it is absent, means the values checked
			// below come from this run.
			Registry.ClassesRoot.DeleteSubKeyTree("CLSID\\{" + ClassGuid + "}", false);
			using(FormMain pForm = new FormMain())
			{
				Assert.False(RegisterAll(pForm));
				// Rows are file, result and message joined with '|'.
				Assert.Equal(new[] { "ExcelReportData.dll|Success|", "ActiveX\\WebView2AcitveX.ocx|Success|" },
					Rows(pForm).Cast<ListViewItem>().Select(i => string.Join("|", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))));
			}
			using(RegistryKey pKey = Registry.ClassesRoot.OpenSubKey("CLSID\\{" + ClassGuid + "}\\InprocServer32"))
			{
				Assert.Equal("mscoree.dll", pKey.GetValue(""));
				Assert.Equal("ReportData", pKey.GetValue("Class"));
				// A CodeBase value shows that registration used the SetCodeBase flag.
				Assert.Contains("ExcelReportData.dll", (string)pKey.GetValue("CodeBase"));
			}
		}

		[Fact]
		public void RegisterGivesAFailedRowWhenTheDllIsMissing()
		{
			// Mono's LoadFrom keeps ExcelReportData.dll once an earlier test has loaded it, so a
			// name that no test makes stands for the missing file.
			using(FormMain pForm = new FormMain())
			{
				MethodInfo pRegisterOne = typeof(FormMain).GetMethod("RegisterOne", BindingFlags.NonPublic | BindingFlags.Instance);
				Assert.False((bool)pRegisterOne.Invoke(pForm, new object[] { "Missing.dll", System.Runtime.InteropServices.AssemblyRegistrationFlags.SetCodeBase }));
				Assert.Equal("Failed", Rows(pForm)[0].SubItems[1].Text);
				Assert.NotEqual("", Rows(pForm)[0].SubItems[2].Text);
			}
		}

		[Fact]
		public void AutoClosesTheWindowWhenBothSucceed()
		{
			FormMain.sArgs = new string[] { "AUTO" };
			FormMain pForm = new FormMain();
			pForm.Show();
			// In auto mode the window registers both files once shown and closes itself when both
			// succeed.
			Application.DoEvents();
			Assert.True(pForm.IsDisposed);
		}

		[Fact]
		public void AutoLeavesTheWindowOpenWithTheStandInsMessageWhenTheOcxIsMissing()
		{
			File.Delete(szOcx);
			// Mixed case here, against "AUTO" above, shows the argument is matched ignoring case.
			FormMain.sArgs = new string[] { "Auto" };
			using(FormMain pForm = new FormMain())
			{
				pForm.Show();
				Application.DoEvents();
				Assert.False(pForm.IsDisposed);
				Assert.Equal("Success", Rows(pForm)[0].SubItems[1].Text);
				Assert.Equal("Failed", Rows(pForm)[1].SubItems[1].Text);
				Assert.Contains("missing or is no PE file", Rows(pForm)[1].SubItems[2].Text);
			}
		}

		[Fact]
		public void ChosenLanguageGivesKoreanResultTexts()
		{
			// CurrentUICulture is per thread, so the finally block restores it for later tests on
			// this thread.
			CultureInfo pCulture = Thread.CurrentThread.CurrentUICulture;
			try
			{
				// The tests' App.config chooses ko.
				AutoLibLocal.LanguageTool.ChangeUICulture();
				File.Delete(szOcx);
				using(FormMain pForm = new FormMain())
				{
					Assert.True(RegisterAll(pForm));
					Assert.Equal("성공", Rows(pForm)[0].SubItems[1].Text);
					Assert.Equal("실패", Rows(pForm)[1].SubItems[1].Text);
				}
			}
			finally
			{
				Thread.CurrentThread.CurrentUICulture = pCulture;
			}
		}

		[Fact]
		public void ExceptionReportHoldsTheException()
		{
			Exception ex = new CultureNotFoundException("Language", "not a culture");
			using(ExceptionReport.FormExceptionReport pReport = new ExceptionReport.FormExceptionReport(ex))
			{
				// Single fails unless the report holds exactly one TextBox, and Exception.ToString
				// starts with the type name and message.
				TextBox pText = pReport.Controls.OfType<TextBox>().Single();
				Assert.Contains("CultureNotFoundException", pText.Text);
				Assert.Contains("not a culture", pText.Text);
				Assert.True(pText.ReadOnly);
			}
		}
	}
}
