/*
 * Registers the program's components from its startup folder and lists each result in a
 * three-column list view (file, localized outcome, error text). Main hands the arguments to
 * CallMain, which stores them in sArgs, sets the UI culture and runs the form. RegisterAll
 * performs a .NET-for-COM registration and a regsvr32 registration, and each adds one row. It runs
 * when the Register button is clicked, or on load when the first argument is "Auto".
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using System.Runtime.InteropServices;
using System.EnterpriseServices;

namespace RegisterNetDll
{
	/// <summary>
	/// FormMain에 대한 요약 설명입니다.
	/// </summary>
	public class FormMain : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListView m_list;
		private System.Windows.Forms.Button buttonRegister;
		private System.Windows.Forms.Button buttonClose;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		/// <summary>
		/// Static because the form is constructed inside Application.Run. CallMain must set it
		/// before the form loads, because FormMain_Load reads it.
		/// </summary>
		public static string[] sArgs;
		/// <summary>
		/// 필수 디자이너 변수입니다.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public FormMain()
		{
			//
			// Windows Form 디자이너 지원에 필요합니다.
			//
			InitializeComponent();
		}
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region Windows Form 디자이너에서 생성한 코드
		/// <summary>
		/// 디자이너 지원에 필요한 메서드입니다. 이 메서드의 내용을
		/// 코드 편집기로 수정하지 마십시오.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMain));
			this.m_list = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.buttonRegister = new System.Windows.Forms.Button();
			this.buttonClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// m_list
			// 
			this.m_list.AccessibleDescription = null;
			this.m_list.AccessibleName = null;
			resources.ApplyResources(this.m_list, "m_list");
			this.m_list.BackgroundImage = null;
			this.m_list.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					 this.columnHeader1,
																					 this.columnHeader2,
																					 this.columnHeader3});
			this.m_list.Font = null;
			this.m_list.Name = "m_list";
			this.m_list.UseCompatibleStateImageBehavior = false;
			this.m_list.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			resources.ApplyResources(this.columnHeader1, "columnHeader1");
			// 
			// columnHeader2
			// 
			resources.ApplyResources(this.columnHeader2, "columnHeader2");
			// 
			// columnHeader3
			// 
			resources.ApplyResources(this.columnHeader3, "columnHeader3");
			// 
			// buttonRegister
			// 
			this.buttonRegister.AccessibleDescription = null;
			this.buttonRegister.AccessibleName = null;
			resources.ApplyResources(this.buttonRegister, "buttonRegister");
			this.buttonRegister.BackgroundImage = null;
			this.buttonRegister.Font = null;
			this.buttonRegister.Name = "buttonRegister";
			this.buttonRegister.Click += new System.EventHandler(this.buttonRegister_Click);
			// 
			// buttonClose
			// 
			this.buttonClose.AccessibleDescription = null;
			this.buttonClose.AccessibleName = null;
			resources.ApplyResources(this.buttonClose, "buttonClose");
			this.buttonClose.BackgroundImage = null;
			this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonClose.Font = null;
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
			// 
			// FormMain
			// 
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.BackgroundImage = null;
			this.CancelButton = this.buttonClose;
			this.Controls.Add(this.buttonClose);
			this.Controls.Add(this.buttonRegister);
			this.Controls.Add(this.m_list);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormMain";
			this.Load += new System.EventHandler(this.FormMain_Load);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// The culture is changed before the form is built, so ApplyResources in
		/// InitializeComponent loads text for that culture. Any exception thrown out of this setup
		/// or out of Application.Run is shown in a report dialog.
		/// </summary>
		public static void CallMain(string[] args)
		{
			try
			{
				sArgs = args;
				AutoLibLocal.LanguageTool.ChangeUICulture();
				Application.Run(new FormMain());
			}
			catch(Exception ex)
			{
				ExceptionReport.FormExceptionReport fe = new ExceptionReport.FormExceptionReport(ex);
				fe.ShowDialog();
			}
		}

		/// <summary>
		/// 해당 응용 프로그램의 주 진입점입니다.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			CallMain(args);
		}



		/// <summary>
		/// Resolves the file against the startup folder and registers its types for COM.
		/// SetCodeBase, as passed by RegisterAll, records the file's location. A false return from
		/// RegisterAssembly counts as a failure, with an empty error column.
		/// </summary>
		bool RegisterOne(string file, AssemblyRegistrationFlags regflags)
		{
			string szFileName = System.Windows.Forms.Application.StartupPath + "\\" + file;

			RegistrationServices pRegSvcs = new RegistrationServices();

			string szResult;
			string szOutStr = "";
			bool bResult = true;
			try
			{
				// A missing or unloadable file is reported in its row like any other failure.
				Assembly pAssembly = Assembly.LoadFrom(szFileName);
				if(pRegSvcs.RegisterAssembly(pAssembly, regflags))
				{
					if(NetTools.Tools.IsLangKorean())
						szResult = "성공";
					else if(NetTools.Tools.IsLangJapanese())
						szResult = "成功";
					else if(NetTools.Tools.IsLangChinese())
						szResult = "成功";
					else
						szResult = "Success";
				}
				else
				{
					bResult = false;

					if(NetTools.Tools.IsLangKorean())
						szResult = "실패";
					else
						szResult = "Failed";
				}
			}
			catch(Exception ex)
			{
				bResult = false;
				if(NetTools.Tools.IsLangKorean())
					szResult = "실패";
				else if(NetTools.Tools.IsLangJapanese())
					szResult = "失敗";
				else if(NetTools.Tools.IsLangChinese())
					szResult = "失败";
				else
					szResult = "Failed";

				// The exception text becomes the third column of the row.
				szOutStr = ex.Message;
			}

			ListViewItem pNewItem = new ListViewItem(file);
			pNewItem.SubItems.Add(szResult);
			pNewItem.SubItems.Add(szOutStr);
			// Update repaints right away, so this row shows while later registrations still block
			// the UI thread.
			this.m_list.Items.Add(pNewItem);
			this.m_list.Update();
			return bResult;
		}
		bool RegisterOneComPlus(string file)
		{
			string szFileName = System.Windows.Forms.Application.StartupPath + "\\" + file;
			RegistrationHelper rh = new RegistrationHelper();
			string szResult;
			string szOutStr = "";
			bool bResult = true;
			string szAppId = null;

			string szAppName = null;
			try
			{
				rh.InstallAssembly(szFileName, ref szAppName, ref szAppId,
					InstallationFlags.FindOrCreateTargetApplication |
					InstallationFlags.ReconfigureExistingApplication);

				if(NetTools.Tools.IsLangKorean())
					szResult = "성공";
				else if(NetTools.Tools.IsLangJapanese())
					szResult = "成功";
				else if(NetTools.Tools.IsLangChinese())
					szResult = "成功";
				else
					szResult = "Success";
			}
			catch(Exception ex)
			{
				bResult = false;
				if(NetTools.Tools.IsLangKorean())
					szResult = "실패";
				else if(NetTools.Tools.IsLangJapanese())
					szResult = "失敗";
				else if(NetTools.Tools.IsLangChinese())
					szResult = "失败";
				else
					szResult = "Failed";

				szOutStr = ex.Message;
			}

			ListViewItem pNewItem = new ListViewItem(file);
			pNewItem.SubItems.Add(szResult);
			pNewItem.SubItems.Add(szOutStr);
			this.m_list.Items.Add(pNewItem);
			this.m_list.Update();
			return bResult;
		}

		/// <summary>
		/// Returns true when at least one step failed, and false only when both succeed. Both steps
		/// always run; for example, if the assembly fails and the control succeeds, the result is
		/// true and the list shows two rows.
		/// </summary>
		bool RegisterAll()
		{
			bool bFailed = false;
			if(!RegisterOne("ExcelReportData.dll", AssemblyRegistrationFlags.SetCodeBase))
				bFailed = true;
			if(!RegisterComComponent("ActiveX\\WebView2AcitveX.ocx"))
				bFailed = true;
			return bFailed;
		}
		/// <summary>
		/// Runs regsvr32 and waits for it to exit, then treats exit code 0 as success. On a nonzero
		/// exit, the process's standard error text fills the error column.
		/// </summary>
		bool RegisterComComponent(string file)
		{
			string szFileName = System.Windows.Forms.Application.StartupPath + "\\" + file;
			string szResult;
			string szOutStr = "";
			bool bResult = true;
			try
			{
				System.Diagnostics.Process p = new System.Diagnostics.Process();
				p.StartInfo.FileName = "regsvr32.exe";
				// /s suppresses regsvr32's own dialogs so results only appear in the list. Quoting
				// keeps paths with spaces intact; for example, StartupPath C:\My App gives /s
				// "C:\My App\ActiveX\WebView2AcitveX.ocx".
				p.StartInfo.Arguments = "/s \"" + szFileName + "\"";
				p.StartInfo.UseShellExecute = false;
				p.StartInfo.RedirectStandardOutput = true;
				p.StartInfo.RedirectStandardError = true;
				p.Start();
				p.WaitForExit();
				if(p.ExitCode == 0)
				{
					if(NetTools.Tools.IsLangKorean())
						szResult = "성공";
					else if(NetTools.Tools.IsLangJapanese())
						szResult = "成功";
					else if(NetTools.Tools.IsLangChinese())
						szResult = "成功";
					else
						szResult = "Success";
				}
				else
				{
					szOutStr = p.StandardError.ReadToEnd();
					bResult = false;

					if(NetTools.Tools.IsLangKorean())
						szResult = "실패";
					else if(NetTools.Tools.IsLangJapanese())
						szResult = "失敗";
					else if(NetTools.Tools.IsLangChinese())
						szResult = "失败";
					else
						szResult = "Failed";
				}
				p.Dispose();
			}
			catch(Exception ex)
			{
				bResult = false;
				if(NetTools.Tools.IsLangKorean())
					szResult = "실패";
				else if(NetTools.Tools.IsLangJapanese())
					szResult = "失敗";
				else if(NetTools.Tools.IsLangChinese())
					szResult = "失败";
				else
					szResult = "Failed";

				szOutStr = ex.Message;
			}

			ListViewItem pNewItem = new ListViewItem(file);
			pNewItem.SubItems.Add(szResult);
			pNewItem.SubItems.Add(szOutStr);
			this.m_list.Items.Add(pNewItem);
			this.m_list.Update();
			return bResult;
		}

		private void buttonRegister_Click(object sender, System.EventArgs e)
		{
			// Clearing first leaves only the rows from this click.
			this.m_list.Items.Clear();

			// The completion message is shown only when every entry succeeded; the list shows any
			// failure.
			if(RegisterAll())
				return;

			if(NetTools.Tools.IsLangKorean())
				MessageBox.Show(this, "등록을 마쳤습니다.");
			else if(NetTools.Tools.IsLangChinese())
				MessageBox.Show(this, "登记完成。");
			else
				MessageBox.Show(this, "Successfully registerd.");
		}

		private void buttonClose_Click(object sender, System.EventArgs e)
		{
			// buttonClose is also the form's CancelButton, so Esc reaches this handler too.
			this.Close();
		}

		/// <summary>
		/// Auto mode registers as soon as the form loads, with no click needed. string.Compare with
		/// ignoreCase true makes "auto" and "AUTO" match as well. The form closes only when every
		/// step succeeded; after any failure it stays open with the failure rows visible.
		/// </summary>
		private void FormMain_Load(object sender, System.EventArgs e)
		{
			if((sArgs.Length>0) && ( string.Compare(sArgs[0], "Auto", true) == 0))
			{
				if(RegisterAll() == false)
				{
					this.Close();
				}
			}
		}
	}
}
