// Stand-in for the DevExpress ribbon and bar items, which no registry here serves: the ribbon is a
// tab page a ribbon page, a group box a group and a tool strip button a link, built from the
// designer's settings once initialisation ends.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;

namespace DevExpress.XtraBars
{
	public class ItemClickEventArgs : EventArgs
	{
		public ItemClickEventArgs(BarItem item)
		{
			Item = item;
		}

		public BarItem Item { get; private set; }
	}

	public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

	public class BarItemImageOptions
	{
		public Image Image { get; set; }
		public int ImageIndex { get; set; }
		public Image LargeImage { get; set; }
		public int LargeImageIndex { get; set; }
	}

	/// <summary>
	/// An item shown by any number of links; caption and state go to every link.
	/// </summary>
	public class BarItem : Component
	{
		private readonly List<ToolStripItem> mLinks = new List<ToolStripItem>();
		private string mCaption;
		private bool mEnabled = true;

		public int Id { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public string Hint { get; set; }
		public RibbonItemStyles RibbonStyle { get; set; }
		public BarItemImageOptions ImageOptions { get; } = new BarItemImageOptions();

		public string Caption
		{
			get { return mCaption; }
			set
			{
				mCaption = value;
				foreach (var lLink in mLinks)
					lLink.Text = value;
			}
		}

		public bool Enabled
		{
			get { return mEnabled; }
			set
			{
				mEnabled = value;
				foreach (var lLink in mLinks)
					lLink.Enabled = value;
			}
		}

		public event ItemClickEventHandler ItemClick;

		public void PerformClick()
		{
			if (mEnabled && ItemClick != null)
				ItemClick(this, new ItemClickEventArgs(this));
		}

		/// <summary>
		/// A new link of the item: a large button in a ribbon group, a menu entry in a menu.
		/// </summary>
		internal ToolStripItem CreateLink(bool inMenu)
		{
			var lLink = NewLink(inMenu);
			lLink.Text = mCaption;
			lLink.Enabled = mEnabled;
			// The tooltip comes from Description in this stub, and Hint is never read; DevExpress
			// shows an item's Hint as its tooltip.
			lLink.ToolTipText = Description;
			var lLarge = !inMenu && RibbonStyle == RibbonItemStyles.Large;
			lLink.Image = lLarge ? ImageOptions.LargeImage : ImageOptions.Image;
			lLink.ImageScaling = ToolStripItemImageScaling.None;
			if (lLarge)
				lLink.TextImageRelation = TextImageRelation.ImageAboveText;
			lLink.Click += (sender, e) => PerformClick();
			mLinks.Add(lLink);
			return lLink;
		}

		internal virtual ToolStripItem NewLink(bool inMenu)
		{
			return inMenu ? new ToolStripMenuItem() : (ToolStripItem)new ToolStripButton();
		}
	}

	public class BarButtonItem : BarItem
	{
	}

	public class BarStaticItem : BarItem
	{
		internal override ToolStripItem NewLink(bool inMenu)
		{
			return new ToolStripLabel();
		}
	}

	public class LinkPersistInfo
	{
		public LinkPersistInfo(BarItem item)
		{
			Item = item;
		}

		public BarItem Item { get; private set; }
	}

	/// <summary>
	/// A button that opens a menu of its linked items.
	/// </summary>
	public class BarSubItem : BarItem
	{
		public List<LinkPersistInfo> LinksPersistInfo { get; } = new List<LinkPersistInfo>();

		internal override ToolStripItem NewLink(bool inMenu)
		{
			var lButton = new ToolStripDropDownButton();
			foreach (var lInfo in LinksPersistInfo)
				lButton.DropDownItems.Add(lInfo.Item.CreateLink(true));
			return lButton;
		}
	}
}

namespace DevExpress.XtraBars.Ribbon
{
	public enum RibbonControlStyle
	{
		Default,
		Office2010
	}

	public enum RibbonItemStyles
	{
		Default,
		Large
	}

	public class RibbonForm : XtraForm
	{
		public RibbonControl Ribbon { get; set; }
		public RibbonStatusBar StatusBar { get; set; }
	}

	public class RibbonPage
	{
		public string Name { get; set; }
		public string Text { get; set; }
		public List<RibbonPageGroup> Groups { get; } = new List<RibbonPageGroup>();
	}

	public class RibbonPageGroup
	{
		public string Name { get; set; }
		public string Text { get; set; }
		public bool AllowTextClipping { get; set; }
		public DefaultBoolean CaptionButtonVisible { get; set; }
		public List<BarItem> ItemLinks { get; } = new List<BarItem>();
	}

	/// <summary>
	/// The application button's menu.
	/// </summary>
	public class ApplicationMenu : Component, ISupportInitialize
	{
		public ApplicationMenu(IContainer container)
		{
			container.Add(this);
		}

		public string Name { get; set; }
		public RibbonControl Ribbon { get; set; }
		public List<BarItem> ItemLinks { get; } = new List<BarItem>();

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}
	}

	public class RibbonStatusBar : StatusStrip
	{
		public RibbonControl Ribbon { get; set; }
		public List<BarItem> ItemLinks { get; } = new List<BarItem>();
	}

	/// <summary>
	/// Docked at the top: the application button, then a tab for each page holding a box for each
	/// group. The status bar's links are built at the same time.
	/// </summary>
	public class RibbonControl : Panel, ISupportInitialize
	{
		public RibbonControl()
		{
			Dock = DockStyle.Top;
		}

		public ApplicationMenu ApplicationButtonDropDownControl { get; set; }
		public string ApplicationButtonText { get; set; }
		public BarItem ExpandCollapseItem { get; } = new BarButtonItem();
		public BarItem SearchEditItem { get; } = new BarButtonItem();
		public List<BarItem> Items { get; } = new List<BarItem>();
		public List<RibbonPage> Pages { get; } = new List<RibbonPage>();
		public int MaxItemId { get; set; }
		public int OptionsMenuMinWidth { get; set; }
		public RibbonControlStyle RibbonStyle { get; set; }
		public RibbonStatusBar StatusBar { get; set; }

		public void BeginInit()
		{
		}

		/// <summary>
		/// This stub builds the tabs, groups, links and status bar once, from Pages, Groups and
		/// ItemLinks as they stand at this call. Pages, groups or items added later never appear
		/// here, unlike the DevExpress ribbon, which shows changes to these collections as they
		/// happen.
		/// </summary>
		public void EndInit()
		{
			var lTabs = new TabControl { Dock = DockStyle.Fill };
			foreach (var lPage in Pages)
			{
				var lGroups = new FlowLayoutPanel { Dock = DockStyle.Fill };
				foreach (var lGroup in lPage.Groups)
				{
					var lStrip = new ToolStrip { Dock = DockStyle.None, Location = new Point(6, 18), GripStyle = ToolStripGripStyle.Hidden };
					foreach (var lItem in lGroup.ItemLinks)
						lStrip.Items.Add(lItem.CreateLink(false));
					var lBox = new GroupBox { Text = lGroup.Text, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, Padding = new Padding(6, 3, 6, 3) };
					lBox.Controls.Add(lStrip);
					lGroups.Controls.Add(lBox);
				}

				var lTab = new TabPage(lPage.Text);
				lTab.Controls.Add(lGroups);
				lTabs.TabPages.Add(lTab);
			}

			var lApplicationButton = new ToolStripDropDownButton(ApplicationButtonText ?? "File");
			if (ApplicationButtonDropDownControl != null)
				foreach (var lItem in ApplicationButtonDropDownControl.ItemLinks)
					lApplicationButton.DropDownItems.Add(lItem.CreateLink(true));
			var lMenu = new ToolStrip { GripStyle = ToolStripGripStyle.Hidden };
			lMenu.Items.Add(lApplicationButton);

			Controls.Add(lTabs);
			Controls.Add(lMenu);
			// Status bar links are made only here, so a status bar shows nothing until its
			// ribbon's EndInit runs. In DevExpress the status bar shows its own links without
			// this.
			if (StatusBar != null)
				foreach (var lItem in StatusBar.ItemLinks)
					StatusBar.Items.Add(lItem.CreateLink(false));
		}
	}
}
