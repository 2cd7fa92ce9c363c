/*
 * Shows a top-most progress dialog with a bar, an action label, a status label and a Cancel button
 * that runs a callback supplied by the caller. Its update and close methods may be called from any
 * thread, and each one re-posts itself to the UI thread when needed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using IR.Util;

namespace App
{
	public sealed class ProgressForm : XtraForm
	{
		#region Variables

		private readonly CancelHandler _cancelCallback;

		private IContainer components;
		private LabelControl lblCurrentAction;
		private ProgressBarControl progressBar;
		private SimpleButton btnCancel;
		private LabelControl lblStatus;

		#endregion

		#region Init/shutdown

		public delegate void CancelHandler();

		/// <summary>
		/// The minimum and maximum set the range that the values passed to SetCurrentAction and
		/// ReportProgress are measured against.
		/// </summary>
		public ProgressForm(string title, string text, int minProgress, int maxProgress, CancelHandler cancelCallback)
		{
			InitializeComponent();

			Text = title;
			lblCurrentAction.Text = text;

			progressBar.Properties.Minimum = minProgress;
			progressBar.Properties.Maximum = maxProgress;

			_cancelCallback = cancelCallback;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// Runs the caller's callback first and then closes the dialog.
		/// </summary>
		private void btnCancel_Click(object sender, EventArgs e)
		{
			_cancelCallback();
			Close();
		}

		#endregion

		#region Set Text/Status

		public void SetCurrentAction(string message, int percent)
		{
			// BeginInvoke queues the same call on the UI thread and returns without waiting for it
			// to run.
			if (InvokeRequired)
			{
				BeginInvoke((MethodInvoker) delegate { SetCurrentAction(message, percent); });
				return;
			}

			lblCurrentAction.Text = message;
			lblStatus.Text = "";
			// Clears the previous status and sets the bar to an absolute value.
			progressBar.EditValue = percent;
		}

		public void ReportProgress(string status, int increment)
		{
			if (InvokeRequired)
			{
				BeginInvoke((MethodInvoker) delegate { ReportProgress(status, increment); });
				return;
			}

			lblStatus.Text = status;

			// Zero or negative increments still update the status text but leave the bar where it
			// is.
			if (increment > 0)
			{
				progressBar.Increment(increment);
			}
		}

		public void CloseSafely()
		{
			if (InvokeRequired)
			{
				BeginInvoke((MethodInvoker) CloseSafely);
				return;
			}

			Close();
		}

		#endregion

		#region Designer

		private void InitializeComponent()
		{
			lblCurrentAction = new LabelControl();
			progressBar = new ProgressBarControl();
			btnCancel = new SimpleButton();
			lblStatus = new LabelControl();
			((ISupportInitialize) progressBar.Properties).BeginInit();
			SuspendLayout();
			// 
			// lblCurrentAction
			// 
			lblCurrentAction.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			lblCurrentAction.Appearance.TextOptions.HAlignment = HorzAlignment.Center;
			lblCurrentAction.AutoSizeMode = LabelAutoSizeMode.None;
			lblCurrentAction.Location = new Point(12, 52);
			lblCurrentAction.Name = "lblCurrentAction";
			lblCurrentAction.Size = new Size(509, 13);
			lblCurrentAction.TabIndex = 0;
			// 
			// progressBar
			// 
			progressBar.Location = new Point(12, 12);
			progressBar.Name = "progressBar";
			progressBar.Size = new Size(509, 25);
			progressBar.TabIndex = 1;
			// 
			// btnCancel
			// 
			btnCancel.Location = new Point(446, 113);
			btnCancel.Name = "btnCancel";
			btnCancel.Size = new Size(75, 23);
			btnCancel.TabIndex = 2;
			btnCancel.Text = TS.Translate("Cancel");
			btnCancel.Click += btnCancel_Click;
			// 
			// lblStatus
			// 
			lblStatus.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			lblStatus.Appearance.TextOptions.HAlignment = HorzAlignment.Center;
			lblStatus.Appearance.TextOptions.VAlignment = VertAlignment.Top;
			lblStatus.Appearance.TextOptions.WordWrap = WordWrap.NoWrap;
			lblStatus.AutoSizeMode = LabelAutoSizeMode.None;
			lblStatus.Location = new Point(12, 71);
			lblStatus.Name = "lblStatus";
			lblStatus.Size = new Size(509, 36);
			lblStatus.TabIndex = 3;
			// 
			// ProgressForm
			// 
			AutoScaleDimensions = new SizeF(6f, 13f);
			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new Size(533, 148);
			Controls.Add(lblStatus);
			Controls.Add(btnCancel);
			Controls.Add(progressBar);
			Controls.Add(lblCurrentAction);
			Name = "frmProgress";
			ShowIcon = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = TS.Translate("frmProgress");
			TopMost = true;
			((ISupportInitialize) progressBar.Properties).EndInit();
			ResumeLayout(false);
		}

		#endregion
	}
}
