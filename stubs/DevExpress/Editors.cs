// Stand-in for the DevExpress WinForms editors, which no registry here serves: plain Windows Forms
// controls with only the members the program uses.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.Utils
{
	public enum HorzAlignment
	{
		Default,
		Near,
		Center,
		Far
	}

	public enum VertAlignment
	{
		Default,
		Top,
		Center,
		Bottom
	}

	public enum WordWrap
	{
		Default,
		Wrap,
		NoWrap
	}

	public enum DefaultBoolean
	{
		True,
		False,
		Default
	}
}

namespace DevExpress.XtraEditors
{
	public enum LabelAutoSizeMode
	{
		Default,
		None
	}

	public class XtraForm : Form
	{
		public XtraForm()
		{
			IconOptions = new FormIconOptions(this);
		}

		public FormIconOptions IconOptions { get; private set; }
	}

	public class FormIconOptions
	{
		private readonly Form mForm;

		internal FormIconOptions(Form form)
		{
			mForm = form;
		}

		public Icon Icon
		{
			get { return mForm.Icon; }
			set { mForm.Icon = value; }
		}
	}

	public static class XtraMessageBox
	{
		public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			return MessageBox.Show(text, caption, buttons, icon);
		}

		/// <summary>
		/// A window of another process cannot own a box here, so the box then stands alone.
		/// </summary>
		public static DialogResult Show(IWin32Window owner, string text, string caption)
		{
			var lOwner = Control.FromHandle(owner.Handle);
			return lOwner == null ? MessageBox.Show(text, caption) : MessageBox.Show(lOwner, text, caption);
		}
	}

	/// <summary>
	/// Editor settings; initialisation needs no work here.
	/// </summary>
	public class RepositoryItem : ISupportInitialize
	{
		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}
	}

	public class TextEdit : TextBox
	{
		public RepositoryItem Properties { get; } = new RepositoryItem();

		public object MenuManager { get; set; }

		public object EditValue
		{
			get { return Text; }
			set { Text = Convert.ToString(value); }
		}

		// Raised whether the text changes by code or by typing.
		public event EventHandler EditValueChanged
		{
			add { TextChanged += value; }
			remove { TextChanged -= value; }
		}
	}

	public class SimpleButton : Button
	{
	}

	public class PanelControl : Panel, ISupportInitialize
	{
		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}
	}

	public class ProgressBarControl : ProgressBar
	{
		public ProgressBarControl()
		{
			Properties = new RepositoryItemProgressBar(this);
		}

		public RepositoryItemProgressBar Properties { get; private set; }

		public object EditValue
		{
			get { return Value; }
			set { Value = Convert.ToInt32(value); }
		}
	}

	public class RepositoryItemProgressBar : RepositoryItem
	{
		private readonly ProgressBar mBar;

		internal RepositoryItemProgressBar(ProgressBar bar)
		{
			mBar = bar;
		}

		public int Minimum
		{
			get { return mBar.Minimum; }
			set { mBar.Minimum = value; }
		}

		public int Maximum
		{
			get { return mBar.Maximum; }
			set { mBar.Maximum = value; }
		}
	}

	public class LabelControl : Label
	{
		public LabelControl()
		{
			AutoSize = true;
			Appearance = new AppearanceObject(this);
		}

		public AppearanceObject Appearance { get; private set; }

		public LabelAutoSizeMode AutoSizeMode
		{
			get { return AutoSize ? LabelAutoSizeMode.Default : LabelAutoSizeMode.None; }
			set { AutoSize = value != LabelAutoSizeMode.None; }
		}
	}

	public class AppearanceObject
	{
		public AppearanceObject(Label label)
		{
			TextOptions = new TextOptions(label);
		}

		public TextOptions TextOptions { get; private set; }
	}

	/// <summary>
	/// Alignment goes to the label's TextAlign; NoWrap ends a line that does not fit with an
	/// ellipsis.
	/// </summary>
	public class TextOptions
	{
		private readonly Label mLabel;
		private HorzAlignment mHAlignment;
		private VertAlignment mVAlignment;

		internal TextOptions(Label label)
		{
			mLabel = label;
		}

		public HorzAlignment HAlignment
		{
			get { return mHAlignment; }
			set { mHAlignment = value; Align(); }
		}

		public VertAlignment VAlignment
		{
			get { return mVAlignment; }
			set { mVAlignment = value; Align(); }
		}

		public WordWrap WordWrap
		{
			get { return mLabel.AutoEllipsis ? WordWrap.NoWrap : WordWrap.Wrap; }
			set { mLabel.AutoEllipsis = value == WordWrap.NoWrap; }
		}

		// ContentAlignment holds one bit a cell: rows of four bits from top to bottom, left to right.
		private void Align()
		{
			var lColumn = mHAlignment == HorzAlignment.Center ? 1 : mHAlignment == HorzAlignment.Far ? 2 : 0;
			var lRow = mVAlignment == VertAlignment.Top ? 0 : mVAlignment == VertAlignment.Bottom ? 2 : 1;
			mLabel.TextAlign = (ContentAlignment)(1 << (lRow * 4 + lColumn));
		}
	}
}
