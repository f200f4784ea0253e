/*
 * Shows an exception's full ToString text in a read-only, unwrapped, scrolling box, and its Close
 * button is also the form's CancelButton, so Escape closes it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ExceptionReport
{
	/// <summary>
	/// Shows an exception's type, message and stack trace.
	/// </summary>
	public class FormExceptionReport : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox textReport;
		private System.Windows.Forms.Button buttonClose;

		public FormExceptionReport(Exception ex)
		{
			InitializeComponent();
			this.textReport.Text = ex.ToString();
		}
		private void InitializeComponent()
		{
			this.textReport = new System.Windows.Forms.TextBox();
			this.buttonClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// textReport
			// 
			this.textReport.Location = new System.Drawing.Point(12, 12);
			this.textReport.Multiline = true;
			this.textReport.Name = "textReport";
			this.textReport.ReadOnly = true;
			this.textReport.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textReport.Size = new System.Drawing.Size(560, 300);
			this.textReport.WordWrap = false;
			// 
			// buttonClose
			// 
			this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonClose.Location = new System.Drawing.Point(497, 322);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Size = new System.Drawing.Size(75, 25);
			this.buttonClose.Text = "Close";
			// 
			// FormExceptionReport
			// 
			this.CancelButton = this.buttonClose;
			this.ClientSize = new System.Drawing.Size(584, 359);
			this.Controls.Add(this.buttonClose);
			this.Controls.Add(this.textReport);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormExceptionReport";
			this.Text = "Exception";
			this.ResumeLayout(false);
		}
	}
}
