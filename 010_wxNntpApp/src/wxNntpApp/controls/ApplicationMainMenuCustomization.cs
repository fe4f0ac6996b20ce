/*
 * Adapts the application main menu to wxWidgets around native creation. BeforeCreateControl caches
 * the menu and gives known items wx stock ids. It derives shortcut keys from the stock
 * accelerators of those ids and, when a debug menu exists, fills it with an inspector entry and
 * one entry per customized form found by reflection. AfterCreateControl then links the pause item
 * to pause events, installs the menu bar as the Mac menu bar and relabels application menu items.
 * Both later steps read MainMenu, so BeforeCreateControl must run first.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.Customization;
using wx;
using NntpApp;
using NntpApp.nntp;
using NntpApp.nntp.server;
using NntpApp.resources;
using NntpApp.util;
using NntpApp.forms;
using NntpApp.controls;

namespace wxNntpApp.controls
{
	public class ApplicationMainMenuCustomization : IBeforeCreateControl, IAfterCreateControl
	{
		private ApplicationMainMenu MainMenu { get; set; }

		public virtual void BeforeCreateControl(Control Control)
		{
			MainMenu = (ApplicationMainMenu)Control;

			if (MainMenu.miConfigure != null)
			{
				MainMenu.miConfigure.WxWidgetsId = (int)wxStandardID.wxID_PREFERENCES;
				MainMenu.miConfigure.Text = MainMenu.miConfigure.Text + " …";
			}

			if (MainMenu.miAbout != null)
				MainMenu.miAbout.WxWidgetsId = (int)wxStandardID.wxID_ABOUT;

			// Made a check item so that AfterCreateControl can mirror the pause state through its
			// Checked flag.
			MainMenu.miPause.Kind = ToolStripItemKind.Check;

			if (MainMenu.miQuit != null)
				MainMenu.miQuit.WxWidgetsId = (int)wxStandardID.wxID_EXIT;
			if (MainMenu.miUndo != null)
				MainMenu.miUndo.WxWidgetsId = (int)wxStandardID.wxID_UNDO;
			if (MainMenu.miRedo != null)
				MainMenu.miRedo.WxWidgetsId = (int)wxStandardID.wxID_REDO;
			if (MainMenu.miCut != null)
				MainMenu.miCut.WxWidgetsId = (int)wxStandardID.wxID_CUT;
			if (MainMenu.miCopy != null) 
				MainMenu.miCopy.WxWidgetsId = (int)wxStandardID.wxID_COPY;
			if (MainMenu.miPaste != null)
				MainMenu.miPaste.WxWidgetsId = (int)wxStandardID.wxID_PASTE;
			if (MainMenu.miDelete != null)
				MainMenu.miDelete.WxWidgetsId = (int)wxStandardID.wxID_DELETE;

			// Runs after the id assignments above, because the accelerator lookup is keyed by
			// WxWidgetsId; each top-level item is cast to ToolStripMenuItem, so any other kind
			// would throw.
			foreach (ToolStripItem item in ((MenuStrip)Control).Items)
			{
				ToolStripMenuItem menu = (ToolStripMenuItem)item;
				foreach (ToolStripItem itemSub in menu.DropDownItems)
				{
					AcceleratorEntry ae = MenuItem.GetStockAccelerator(itemSub.WxWidgetsId);
					// Separators, and items whose id yields an accelerator with Ok false, keep
					// their shortcut keys.
					if (itemSub is ToolStripMenuItem && ae.Ok)
					{
						ToolStripMenuItem mi = (ToolStripMenuItem)itemSub;
						mi.ShortcutKeys = ToolStripMenuItem.KeysFromWXAcceleratorEntry(ae);
					}
				}
			}
			
			if (MainMenu.menuDebug != null)
			{
				ToolStripItem tsiInspector = new ToolStripMenuItem("DebugInspector");
				tsiInspector.Click += (object sender, EventArgs e) => { new NntpApp.forms.DebugInspector().Show(); };
				((ToolStripDropDownItem)MainMenu.menuDebug).DropDownItems.Add(tsiInspector);
				
				// Maps a menu label to a handler that opens a new instance of the customized form;
				// Add throws on a repeated label.
				Dictionary<string, EventHandler> types = new Dictionary<string, EventHandler>();
				AppDomain currentDomain = AppDomain.CurrentDomain;
				System.Reflection.Assembly[] assemblies = currentDomain.GetAssemblies();
				foreach (System.Reflection.Assembly assembly in assemblies)
				{
					// Assemblies in the global assembly cache are skipped, so only application
					// assemblies are scanned for Customization attributes.
					if (!assembly.GlobalAssemblyCache)
					{
						Type[] assemblyTypes = assembly.GetTypes();
						foreach (Type assemblyType in assemblyTypes)
						{
							if (assemblyType.IsDefined(typeof(CustomizationAttribute), false))
							{
								object[] attribs = assemblyType.GetCustomAttributes(typeof(CustomizationAttribute), false);
								for (int attribInd=0; attribInd<attribs.Length; ++attribInd)
								{
									Type baseClass = ((CustomizationAttribute)attribs[attribInd]).BaseClass;
									// Only Form subclasses with a public parameterless constructor
									// qualify, since Activator.CreateInstance builds them without
									// arguments; the GroupCategoriesForm customization here
									// derives from Object, so its label would read
									// GroupCategoriesForm (Object).
									if (baseClass.IsSubclassOf(typeof(Form)) && baseClass.GetConstructor(Type.EmptyTypes) != null)
									{
										types.Add(baseClass.Name+" ("+assemblyType.BaseType.Name+")", (object e, EventArgs t) => { (Activator.CreateInstance(baseClass) as Form).Show(); });
									}
								}
							}
						}
					}
				}
				
				ToolStripMenuItem tsiCustomized = new ToolStripMenuItem("Customized dialogs");
				((ToolStripDropDownItem)MainMenu.menuDebug).DropDownItems.Add(tsiCustomized);
				
				foreach (string key in types.Keys)
				{
					ToolStripMenuItem tsi = new ToolStripMenuItem(key);
					tsi.Click += types[key];
					((ToolStripDropDownItem)tsiCustomized).DropDownItems.Add(tsi);
				}
			}
		}
		
		/// <summary>
		/// Gives the exit item of the application menu the text of miQuit, relying on MainMenu set
		/// by BeforeCreateControl.
		/// </summary>
		private void LocalizeApplicationMenu(wx.Menu applicationMenu)
		{
			wx.MenuItem item1 = applicationMenu.FindItem((int)wxStandardID.wxID_EXIT);
			item1.Text=MainMenu.miQuit.Text;
		}

		MenuItem PauseItem;
		
		void AppEvents_PauseChanged(bool paused)
		{
			PauseItem.Checked = paused;
		}

		public virtual void AfterCreateControl(Control Control)
		{
			// The wx item exists only after native creation, so it is fetched here and its
			// presence traced.
			PauseItem = MainMenu.miPause.WxWidgetsMenuItem;
			AppLog.Trace("app", "PauseItem is: " + (PauseItem != null ? "OK":"null"));
			AppEvents.PauseChanged += new NntpApp.nntp.PauseChangedHandler(AppEvents_PauseChanged);

			MainMenu.WxWidgetsMenuBar.MacInstallMenuBar();

			wx.Menu applicationMenu=wx.Apple.GetApplicationMenu();
			if (applicationMenu!=null)
			{
				this.LocalizeApplicationMenu(applicationMenu);


				MenuItem itemHide = applicationMenu.FindItem(5250);
				// These items are found by fixed ids and take texts from the menu resources; the
				// hide entry's text is formatted with the application name.
				itemHide.Text = NntpApp.controls.ApplicationMainMenu.resources["miHide", Partner.Instance.GetAppName()];

				MenuItem itemHideOthers = applicationMenu.FindItem(5251);
				itemHideOthers.Text = NntpApp.controls.ApplicationMainMenu.resources["miHideOthers"];

				MenuItem itemShowAll = applicationMenu.FindItem(5252);
				itemShowAll.Text = NntpApp.controls.ApplicationMainMenu.resources["miShowAll"];
			}
		}
	}
}
