// Stand-in for the DevExpress grid, which no registry here serves: a DataGridView filled from the
// data source, whose first row is the auto-filter row.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using Microsoft.Win32;

namespace DevExpress.XtraGrid
{
	public class ControlNavigator
	{
		public Padding Margin { get; set; }
	}

	public class GridControl : DataGridView
	{
		/// <summary>
		/// Only stored here and read once in the view's EndInit, whereas setting DevExpress's
		/// DataSource binds the grid at once.
		/// </summary>
		public new object DataSource { get; set; }
		public BaseView MainView { get; set; }
		public List<BaseView> ViewCollection { get; } = new List<BaseView>();
		public ControlNavigator EmbeddedNavigator { get; } = new ControlNavigator();
	}
}

namespace DevExpress.XtraGrid.Columns
{
	public enum AutoFilterCondition
	{
		// Rows whose text begins with the filter.
		Default,
		Contains
	}

	public class OptionsColumnFilter
	{
		public AutoFilterCondition AutoFilterCondition { get; set; }
	}

	public class GridColumn
	{
		public string Name { get; set; }
		public string Caption { get; set; }
		public string FieldName { get; set; }
		public int MinWidth { get; set; }
		public int Width { get; set; }
		public bool Visible { get; set; }
		public int VisibleIndex { get; set; }
		public OptionsColumnFilter OptionsFilter { get; } = new OptionsColumnFilter();
	}
}

namespace DevExpress.XtraGrid.Views.Base
{
	public class FocusedRowChangedEventArgs : EventArgs
	{
		public FocusedRowChangedEventArgs(int prevFocusedRowHandle, int focusedRowHandle)
		{
			PrevFocusedRowHandle = prevFocusedRowHandle;
			FocusedRowHandle = focusedRowHandle;
		}

		public int PrevFocusedRowHandle { get; private set; }
		public int FocusedRowHandle { get; private set; }
	}

	public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);

	public abstract class BaseView : Component, ISupportInitialize
	{
		public string Name { get; set; }
		public GridControl GridControl { get; set; }

		public void BeginInit()
		{
		}

		public abstract void EndInit();
	}
}

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
	public class GridHitInfo
	{
		public int RowHandle { get; internal set; }
	}
}

namespace DevExpress.XtraGrid.Views.Grid
{
	public class OptionsBehavior
	{
		public bool Editable { get; set; } = true;
	}

	public class OptionsDetail
	{
		public bool EnableMasterViewMode { get; set; }
	}

	public class OptionsLayout
	{
		public bool StoreDataSettings { get; set; }
		public bool StoreVisualOptions { get; set; }
	}

	public class OptionsSelection
	{
		public bool EnableAppearanceFocusedCell { get; set; }
	}

	public class OptionsView
	{
		public bool ShowAutoFilterRow { get; set; }
		/// <summary>
		/// Ignored here, so no group panel ever shows, while DevExpress shows one by default.
		/// </summary>
		public bool ShowGroupPanel { get; set; }
	}

	/// <summary>
	/// A row handle is the index among the shown data rows; a negative handle is no data row.
	/// </summary>
	public class GridView : BaseView
	{
		private const int InvalidRowHandle = int.MinValue;
		private int mFirstDataRow;
		private int mFocusedRowHandle = InvalidRowHandle;

		public List<GridColumn> Columns { get; } = new List<GridColumn>();
		public int DetailHeight { get; set; }
		public OptionsBehavior OptionsBehavior { get; } = new OptionsBehavior();
		public OptionsDetail OptionsDetail { get; } = new OptionsDetail();
		public OptionsLayout OptionsLayout { get; } = new OptionsLayout();
		public OptionsSelection OptionsSelection { get; } = new OptionsSelection();
		public OptionsView OptionsView { get; } = new OptionsView();

		public event FocusedRowChangedEventHandler FocusedRowChanged;
		public event EventHandler DoubleClick;

		public int FocusedRowHandle
		{
			// With the filter row shown, a current cell in it gives 0 - 1 = -1 here, whereas
			// DevExpress gives its own auto-filter row handle.
			get { return GridControl.CurrentCell == null ? InvalidRowHandle : GridControl.CurrentCell.RowIndex - mFirstDataRow; }
			set { GridControl.CurrentCell = GridControl.Rows[value + mFirstDataRow].Cells[0]; }
		}

		/// <summary>
		/// Columns, filter row and event wiring are built only here, so the grid stays empty until
		/// EndInit runs, unlike DevExpress, whose view works without the init pair. GridControl and
		/// a DataSource that is an IBindingList must be set before this call.
		/// </summary>
		public override void EndInit()
		{
			var lGrid = GridControl;
			lGrid.AllowUserToAddRows = false;
			lGrid.AllowUserToDeleteRows = false;
			lGrid.AllowUserToOrderColumns = true;
			lGrid.RowHeadersVisible = false;
			lGrid.MultiSelect = false;
			lGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			lGrid.BackgroundColor = SystemColors.Window;
			// Header clicks never sort here and MinWidth is not applied, unlike DevExpress, which
			// sorts on a header click by default.
			foreach (var lColumn in Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex))
				lGrid.Columns.Add(new DataGridViewTextBoxColumn { Name = lColumn.Name, HeaderText = lColumn.Caption, Width = lColumn.Width, SortMode = DataGridViewColumnSortMode.NotSortable, Tag = lColumn });

			if (OptionsView.ShowAutoFilterRow)
			{
				var lFilterStyle = lGrid.Rows[lGrid.Rows.Add()].DefaultCellStyle;
				lFilterStyle.BackColor = lFilterStyle.SelectionBackColor = Color.LightYellow;
				lFilterStyle.SelectionForeColor = SystemColors.ControlText;
				mFirstDataRow = 1;
			}

			// A filter cell's value is committed when its edit ends (Enter, an arrow, Tab or a click), while
			// the grid is moving its current cell; the rows are refreshed once it has moved, and a focus that
			// went into the rows stays on its record when that is still shown, else on the first row.
			lGrid.CellValueChanged += (sender, e) =>
			{
				if (e.RowIndex < mFirstDataRow)
					lGrid.BeginInvoke(new MethodInvoker(() =>
					{
						var lFocused = GetRow(FocusedRowHandle);
						var lColumn = lGrid.CurrentCell?.ColumnIndex ?? 0;
						RefreshRows();
						if (lFocused != null && lGrid.Rows.Count > mFirstDataRow)
							lGrid.CurrentCell = (lGrid.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => r.Tag == lFocused) ?? lGrid.Rows[mFirstDataRow]).Cells[lColumn];
					}));
			};
			lGrid.CurrentCellChanged += (sender, e) =>
			{
				var lPrevious = mFocusedRowHandle;
				mFocusedRowHandle = FocusedRowHandle;
				if (lPrevious != mFocusedRowHandle && FocusedRowChanged != null)
					FocusedRowChanged(this, new FocusedRowChangedEventArgs(lPrevious, mFocusedRowHandle));
			};
			lGrid.DoubleClick += (sender, e) => DoubleClick?.Invoke(this, e);
			((IBindingList)lGrid.DataSource).ListChanged += (sender, e) => RefreshRows();
			RefreshRows();
		}

		/// <summary>
		/// Shows the rows of the data source that every filter cell lets through.
		/// </summary>
		private void RefreshRows()
		{
			var lGrid = GridControl;
			while (lGrid.Rows.Count > mFirstDataRow)
				lGrid.Rows.RemoveAt(mFirstDataRow);

			var lColumns = lGrid.Columns.Cast<DataGridViewColumn>().ToArray();
			foreach (var lRecord in (IList)lGrid.DataSource)
			{
				var lValues = lColumns.Select(c => TypeDescriptor.GetProperties(lRecord)[((GridColumn)c.Tag).FieldName].GetValue(lRecord)).ToArray();
				if (!lColumns.All(c => Passes((GridColumn)c.Tag, Convert.ToString(lValues[c.Index]), c.Index)))
					continue;

				var lRow = lGrid.Rows[lGrid.Rows.Add(lValues)];
				lRow.Tag = lRecord;
				lRow.ReadOnly = !OptionsBehavior.Editable;
			}
		}

		private bool Passes(GridColumn column, string text, int columnIndex)
		{
			var lFilter = mFirstDataRow == 0 ? null : Convert.ToString(GridControl.Rows[0].Cells[columnIndex].Value);
			if (string.IsNullOrEmpty(lFilter))
				return true;
			return column.OptionsFilter.AutoFilterCondition == AutoFilterCondition.Contains
				? text.IndexOf(lFilter, StringComparison.OrdinalIgnoreCase) >= 0
				: text.StartsWith(lFilter, StringComparison.OrdinalIgnoreCase);
		}

		public object GetRow(int rowHandle)
		{
			return rowHandle < 0 ? null : GridControl.Rows[rowHandle + mFirstDataRow].Tag;
		}

		public int[] GetSelectedRows()
		{
			return FocusedRowHandle >= 0 ? new[] { FocusedRowHandle } : new int[0];
		}

		// Rows are never grouped here.
		public bool IsGroupRow(int rowHandle)
		{
			return false;
		}

		public GridHitInfo CalcHitInfo(Point point)
		{
			var lHit = GridControl.HitTest(point.X, point.Y);
			return new GridHitInfo { RowHandle = lHit.Type == DataGridViewHitTestType.Cell ? lHit.RowIndex - mFirstDataRow : InvalidRowHandle };
		}

		/// <summary>
		/// Each column's width and place, as "width,index" under HKEY_CURRENT_USER\path.
		/// </summary>
		public void SaveLayoutToRegistry(string path)
		{
			// Only width and display place are written, and OptionsLayout is not read, unlike
			// DevExpress, whose saved layout follows OptionsLayout.
			using (var lKey = Registry.CurrentUser.CreateSubKey(path))
				foreach (DataGridViewColumn lColumn in GridControl.Columns)
					lKey.SetValue(lColumn.Name, lColumn.Width + "," + lColumn.DisplayIndex);
		}

		public void RestoreLayoutFromRegistry(string path)
		{
			using (var lKey = Registry.CurrentUser.OpenSubKey(path))
			{
				var lColumns = GridControl.Columns.Cast<DataGridViewColumn>()
					.Select(c => new { Column = c, Layout = (lKey?.GetValue(c.Name) as string)?.Split(',') })
					.Where(s => s.Layout != null)
					.OrderBy(s => int.Parse(s.Layout[1]));
				foreach (var lSaved in lColumns)
				{
					lSaved.Column.Width = int.Parse(lSaved.Layout[0]);
					lSaved.Column.DisplayIndex = int.Parse(lSaved.Layout[1]);
				}
			}
		}
	}
}
