/*
 * Wires AutoCAD document and application events to the plugin's zoning, logging and palette code,
 * and builds and drives three palette sets. FireEvents hooks the document-manager and
 * system-variable events and attaches per-document command and selection handlers, which
 * DocumentCreated and DocumentToBeDestroyed keep in step for later documents. Command start and
 * end bracket an FC1 logger span, and for U and UNDO they pause the zoning service's events and
 * afterwards reload the current zoning. Selection changes switch a dynamic block's visibility
 * state and raise ObservationChangedEvent or FormInstanceChangedEvent with the block's NUM
 * attribute text. PaletteManager.Initialize creates the view models and palette sets that its
 * other members use.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Caliburn.Micro;
using ZENVERO.Acad.BusinessLogic.Services.Interfaces;
using ZENVERO.Acad.Utils;
using ZENVERO.BusinessLogic.Services;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.CommonViews.Views;
using ZENVERO.CommonViews.Views.Palettes;
using ElneRio.ViewModels.Palettes;
using ZENVERO.Languages.Services.Interfaces;
using ZENVERO.Resources;
using ElneRio.Views.Palettes;
using PaletteSet = Autodesk.AutoCAD.Windows.PaletteSet;
using PaletteSetStyles = Autodesk.AutoCAD.Windows.PaletteSetStyles;
using DockSides = Autodesk.AutoCAD.Windows.DockSides;
using PaletteSetTitleBarLocation = Autodesk.AutoCAD.Windows.PaletteSetTitleBarLocation;
using Font = System.Drawing.Font;
using AttributeReference = Autodesk.AutoCAD.DatabaseServices.AttributeReference;

namespace ElneRio
{
	/// <summary>
	/// Holds only static handlers; nothing is subscribed until FireEvents is called, and the
	/// per-document handlers are then added and removed as documents are created and destroyed.
	/// </summary>
	public static class AcadEventManager
	{
		/// <summary>
		/// Raised with the NUM attribute text of a picked form block as the sender, or with a null
		/// sender when a selection change resets the pick; the event args are always
		/// EventArgs.Empty.
		/// </summary>
		public static event EventHandler FormInstanceChangedEvent;
		/// <summary>
		/// Same contract as FormInstanceChangedEvent, but for blocks whose definition name starts
		/// with the observation prefix.
		/// </summary>
		public static event EventHandler ObservationChangedEvent;

		/// <summary>
		/// These static fields are resolved from the Caliburn IoC container when the class is first
		/// touched, so the container must already be configured by then.
		/// </summary>
		private static ILoginService _loginService = IoC.Get<ILoginService>();

		private static IZoningService _zoningService = IoC.Get<IZoningService>();
		private static IFC1Logger _fc1Logger = IoC.Get<IFC1Logger>();

		/// <summary>
		/// Only a real change of COLORTHEME updates the theme; every other system variable is
		/// ignored.
		/// </summary>
		private static void ApplicationOnSystemVariableChanged(object sender, SystemVariableChangedEventArgs e)
		{
			if (e.Name == "COLORTHEME" && e.Changed) UpdateTheme();
		}

		/// <summary>
		/// For U and UNDO, turns zoning events back on and, for an active logged-in user, reloads
		/// the current folder's zoning when the active drawing is that zoning's file, so the
		/// in-memory zoning matches the drawing after the undo. The browser palette is then
		/// refreshed.
		/// </summary>
		private static void Document_CommandEnded(object sender, CommandEventArgs e)
		{
			switch (e.GlobalCommandName)
			{
				case "U":
				case "UNDO":
					// Runs before the login check, so events paused in Document_CommandWillStart
					// resume even when no active user is logged in.
					_zoningService.EnableEvents();

                    var loginService = IoC.Get<ILoginService>();
                    if (loginService.CurrentUser == null || !loginService.CurrentUser.IsActive)
                        return;

                    var doc = Application.DocumentManager.MdiActiveDocument;
                    if (doc != null && doc.Database != null)
                    {
                        // The document is locked while the zoning service works on its database
                        // from this event handler.
                        using (doc.LockDocument())
                        {
                            var zoningService = IoC.Get<IZoningService>();
                            var contextService = IoC.Get<IContextService>();
                            if (zoningService.IsZoningDrawingFile(doc.Database))
                            {
                                string path = DrawingUtils.GetRealPath(doc.Database);

                                // The zoning is replaced only when its drawing file path equals
                                // this drawing's path, ignoring case; an undo in any other drawing
                                // leaves the current folder's zoning as it was.
                                if ((contextService.CurrentFolder != null) && (contextService.CurrentFolder.Zoning != null) && contextService.CurrentFolder.Zoning.DrawingFile.FullName.Equals(path, StringComparison.InvariantCultureIgnoreCase))
                                    contextService.CurrentFolder.Zoning = zoningService.Load(doc.Database);
                            }
                        }

                        // Runs for any active document with a database after U or UNDO, whether or
                        // not it is a zoning drawing.
                        PaletteManager.UpdatePaletteContent();
                    }
                    break;
			}

			// Ends the span opened in Document_CommandWillStart if one is still in progress.
			if (_fc1Logger.IsInProgress())
				_fc1Logger.End();
		}

		/// <summary>
		/// A logger span naming the command is opened only when an active user is logged in and a
		/// project with a non-empty id is set.
		/// </summary>
		private static void Document_CommandWillStart(object sender, CommandEventArgs e)
		{
			var loginService = IoC.Get<ILoginService>();
			var contextService = IoC.Get<IContextService>();
			if (loginService.CurrentUser != null && loginService.CurrentUser.IsActive)
			{
				if (contextService.Project != null && !string.IsNullOrEmpty(contextService.Project.Id))
					_fc1Logger.Begin($"start Acad command {e.GlobalCommandName}", contextService.Project?.Organization?.Id, contextService.Project?.Id, loginService.CurrentUser?.FcUserId);
			}

			switch (e.GlobalCommandName)
			{
				case "U":
				case "UNDO":
					// Paired with EnableEvents in Document_CommandEnded for the same two command
					// names, so zoning events stay off for the whole undo.
					_zoningService.DisableEvents();
					break;
			}
		}
		/// <summary>
		/// Maps each drawing's BlockTableId to the block reference currently shown as selected in
		/// it, or to ObjectId.Null; keying by BlockTableId gives one entry per open drawing.
		/// </summary>
		private static Dictionary<ObjectId, ObjectId> SelectedObservationIds = new Dictionary<ObjectId, ObjectId>();
		/// <summary>
		/// Passes the newly active document to the browser palette, but only while an active user
		/// is logged in.
		/// </summary>
		private static void DocumentManager_DocumentActivated(object sender, DocumentCollectionEventArgs e)
		{
            if (_loginService.CurrentUser == null || !_loginService.CurrentUser.IsActive)
                return;

            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (doc != null && doc.Database != null)
            {
                PaletteManager.SwitchDocumentProcess(doc);
            }
		}
        /// <summary>
        /// Attaches the same three handlers that FireEvents attaches to documents that were already
        /// open.
        /// </summary>
        private static void DocumentManager_DocumentCreated(object sender, DocumentCollectionEventArgs e)
		{
			e.Document.CommandWillStart += Document_CommandWillStart;
			e.Document.CommandEnded += Document_CommandEnded;
            e.Document.ImpliedSelectionChanged += doc_ImpliedSelectionChanged;
        }

        /// <summary>
        /// Removes the handlers added by DocumentCreated or FireEvents before the document goes
        /// away.
        /// </summary>
        private static void DocumentManager_DocumentToBeDestroyed(object sender, DocumentCollectionEventArgs e)
        {
            e.Document.CommandWillStart -= Document_CommandWillStart;
            e.Document.CommandEnded -= Document_CommandEnded;
            e.Document.ImpliedSelectionChanged -= doc_ImpliedSelectionChanged;
        }

        /// <summary>
        /// Each call adds every handler again, so calling it twice would run each handler twice per
        /// event.
        /// </summary>
        public static void FireEvents()
        {
            _fc1Logger.Information(FC1LoggerForWhat.NONE, "Init Autocad Events");
            Application.DocumentManager.DocumentActivated += DocumentManager_DocumentActivated;
            Application.DocumentManager.DocumentToBeDestroyed += DocumentManager_DocumentToBeDestroyed;
            Application.DocumentManager.DocumentCreated += DocumentManager_DocumentCreated;

            Application.SystemVariableChanged += ApplicationOnSystemVariableChanged;

            // Documents already open get the same handlers as those created later.
            foreach (Document doc in Application.DocumentManager)
            {
                doc.CommandWillStart += Document_CommandWillStart;
                doc.CommandEnded += Document_CommandEnded;
                doc.ImpliedSelectionChanged += doc_ImpliedSelectionChanged;
            }
        }

        /// <summary>
        /// The id travels as the sender argument, so listeners read it from sender rather than from
        /// the event args.
        /// </summary>
        static private void RaiseEventObservation(string legacyId)
        {
            ObservationChangedEvent?.Invoke(legacyId, EventArgs.Empty);
        }

        static private void RaiseEventFormInstance(string legacyId)
        {
            FormInstanceChangedEvent?.Invoke(legacyId, EventArgs.Empty);
        }

        /// <summary>
        /// Each selection change first clears the previous highlight and tells listeners there is
        /// no pick. A new pick is then reported only when exactly one block is selected and its
        /// name starts with ZENVERO-Observ or ZENVERO-Forms.
        /// </summary>
        private static void doc_ImpliedSelectionChanged(object sender, System.EventArgs e)
        {
            try
            {
                Document doc = sender as Document;

                // The old highlight is cleared and both events are raised with null before the new
                // selection is read, so listeners see a reset before any new pick.
                ShowBlockUnSelected(doc);

                // A floating items palette is hidden here; a docked one stays visible.
                PaletteManager.UpdateItemsPaletteOff();
                RaiseEventObservation(null);
                RaiseEventFormInstance(null);
                PromptSelectionResult acSSPrompt = doc.Editor.SelectImplied();
                // Check if the prompt status is OK
                if (acSSPrompt.Status == PromptStatus.OK)
                {
                    if (acSSPrompt.Value == null)
                        return;

                    ObjectId[] acAllEnts = acSSPrompt.Value.GetObjectIds();
                    // A multi-object pick reports nothing: selecting two observation blocks, for
                    // example, leaves both events at null and no block highlighted.
                    if (acAllEnts.Length != 1)
                        return;

                    ObjectId entity = acAllEnts[0];

                    Database acCurDb = doc.Database;
                    ObjectId idObs = ObjectId.Null;
                    ObjectId idForms = ObjectId.Null;
                    Point3d pos = Point3d.Origin;

                    using (Transaction acTrans = acCurDb.TransactionManager.StartOpenCloseTransaction())
                    {

                        BlockReference acBlkRef = acTrans.GetObject(entity, OpenMode.ForRead) as BlockReference;
                        if (acBlkRef != null)
                        {
                            // The name is read from DynamicBlockTableRecord, so a reference to an
                            // anonymous copy of a dynamic block still matches by the name of its
                            // base definition.
                            string sBlockName = (acTrans.GetObject(acBlkRef.DynamicBlockTableRecord, OpenMode.ForRead) as BlockTableRecord).Name;
                            if (sBlockName.StartsWith("ZENVERO-Observ"))
                            {
                                idObs = acBlkRef.ObjectId;
                                pos = acBlkRef.Position;
                            }

                            // Only one prefix can match a given name, so at most one of idObs and
                            // idForms is set and pos comes from that block.
                            if (sBlockName.StartsWith("ZENVERO-Forms"))
                            {
                                idForms = acBlkRef.ObjectId;
                                pos = acBlkRef.Position;
                            }
                        }
                        acTrans.Commit();
                    }

                    if (idObs != ObjectId.Null)
                    {
                        // isObs true routes the NUM attribute through ObservationChangedEvent; the
                        // forms branch below passes false to use FormInstanceChangedEvent.
                        ShowBlockSelected(doc, idObs, true, true);
                        PaletteManager.UpdateItemsPalette(pos);
                    }

                    if (idForms != ObjectId.Null)
                    {
                        ShowBlockSelected(doc, idForms, true, false);
                        PaletteManager.UpdateItemsPalette(pos);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Returns the block recorded for this drawing to its unselected look; if that block has
        /// been erased, only its entry is reset to ObjectId.Null and nothing is opened.
        /// </summary>
        private static void ShowBlockUnSelected(Document doc)
        {
            //unSelect la derniére selection
            if (SelectedObservationIds.ContainsKey(doc.Database.BlockTableId))
            {
                ObjectId oid = SelectedObservationIds[doc.Database.BlockTableId];
                if (oid.IsErased)
                {
                    SelectedObservationIds[doc.Database.BlockTableId] = ObjectId.Null;
                    return;
                }
                ShowBlockSelected(doc, oid, false, false);
            }
        }

        /// <summary>
        /// Sets the block's Visibilité1 dynamic property to Select or Unselect and records or
        /// clears it in SelectedObservationIds; when selecting, it then raises the event chosen by
        /// isObs with the NUM attribute text. Objects that are not dynamic block references return
        /// before any change or event.
        /// </summary>
        private static void ShowBlockSelected(Document doc, ObjectId blockId, bool selected, bool isObs)
        {
            if (blockId == ObjectId.Null) return;

            // The document is locked because this runs from a selection event and the block is
            // opened for write below.
            using (doc.LockDocument())
            {
                using (OpenCloseTransaction OCTran = doc.Database.TransactionManager.StartOpenCloseTransaction())
                {
                    BlockReference acBlkRef;
                    /* Test the BlkRef object for null value to see if valid block */
                    acBlkRef = OCTran.GetObject(blockId, OpenMode.ForRead) as BlockReference;
                    if (acBlkRef == null) return;

                    if (!acBlkRef.IsDynamicBlock) return;

                    // Opened for write only after the checks above show it is a dynamic block
                    // reference, since setting a dynamic property changes the reference.
                    acBlkRef.UpgradeOpen();
                    foreach (DynamicBlockReferenceProperty objAcadObject in acBlkRef.DynamicBlockReferencePropertyCollection)
                    {

                        // Only the first writable property named Visibilité1 is changed; a block
                        // without one is never recorded in SelectedObservationIds.
                        if (objAcadObject.ReadOnly == false && objAcadObject.PropertyName == "Visibilité1")
                        {
                            if (selected)
                            {
                                objAcadObject.Value = "Select";
                                SelectedObservationIds[doc.Database.BlockTableId] = blockId;
                            }
                            else
                            {
                                // Skips setting a value the property already has.
                                if ((string)objAcadObject.Value != "Unselect")
                                    objAcadObject.Value = "Unselect";
                                SelectedObservationIds[doc.Database.BlockTableId] = ObjectId.Null;
                            }

                            break;
                        }
                    }

                    // Events fire only when selecting; the unselect path raises nothing here
                    // because doc_ImpliedSelectionChanged has already raised null.
                    if (selected)
                    {
                        foreach (ObjectId id in acBlkRef.AttributeCollection)
                        {
                            AttributeReference att = OCTran.GetObject(id, OpenMode.ForRead) as AttributeReference;
                            // Only the first attribute tagged NUM is reported; a block without one
                            // changes visibility but raises no event.
                            if (att.Tag == "NUM")
                            {
                                if (isObs)
                                    RaiseEventObservation(att.TextString);
                                else
                                    RaiseEventFormInstance(att.TextString);
                                break;
                            }
                        }
                    }
                    // Commit keeps the visibility change made above.
                    OCTran.Commit();
                }
            }
        }

        /// <summary>
        /// A COLORTHEME value of 0 is passed on as the dark theme; any other value counts as light.
        /// </summary>
        private static void UpdateTheme()
        {
            PaletteManager.UpdateTheme((short)Application.GetSystemVariable("COLORTHEME") == 0);
            Plugin.UpdateRibbonTheme();
        }
    }

	/// <summary>
	/// Owns three palette sets, each hosting a view bound to its view model. The sets are created
	/// once and reused, and most members read the static fields without null checks, so Initialize
	/// must run first.
	/// </summary>
	public static class PaletteManager
	{
		#region AUTOCAD PALETTES

		// Palette GUID
		private static readonly Guid browserPaletteGuid = new Guid("C8460416-6EE9-4DCA-9D06-0C98FAB4B152");
		/// <summary>
		/// Each set has a fixed GUID that identifies it to AutoCAD, which lets its saved layout be
		/// restored for the same set.
		/// </summary>
		private static readonly Guid toolsPaletteGuid = new Guid("4F3A2FAD-9F1D-4429-B121-F0A427DF9BF2");
		private static readonly Guid itemssPaletteGuid = new Guid("08493E99-A1D3-460F-8F85-96356E7B588C");

		private static PaletteSet _browserPaletteSet;
		private static BrowserPaletteView _browserPaletteView;
		private static BrowserPaletteViewModel _browserPaletteViewModel;

		private static PaletteSet _toolsPaletteSet;
		private static ToolsPaletteView _toolsPaletteView;
		private static ToolsPaletteViewModel _toolsPaletteViewModel;

        private static PaletteSet _itemsPaletteSet;
        private static ItemsPaletteView _itemsPaletteView;
        private static ItemsPaletteViewModel _itemsPaletteViewModel;

        /// <summary>
        /// Resolved from the IoC container at type initialization, like the fields of
        /// AcadEventManager.
        /// </summary>
        private static readonly IMultiLanguagesService _multiLanguagesService = IoC.Get<IMultiLanguagesService>();
        private static readonly IZoningService _zoningService = IoC.Get<IZoningService>();
		private static readonly IFC1Logger _fc1Logger = IoC.Get<IFC1Logger>();
        private static readonly IContextService _contextService = IoC.Get<IContextService>();

        #endregion AUTOCAD PALETTES


        /// <summary>
        /// The tools view is found through Caliburn's ViewLocator and must be a ToolsPaletteView,
        /// while the other two views are constructed directly. Every view is bound before its
        /// palette set is built, so each set hosts an already bound view.
        /// </summary>
        public static void Initialize()
		{
			_fc1Logger.Information(FC1LoggerForWhat.NONE, "PaletteManager/Initialize");

            _toolsPaletteViewModel = IoC.Get<ToolsPaletteViewModel>();
            _toolsPaletteView = ViewLocator.LocateForModel(_toolsPaletteViewModel, null, null) as ToolsPaletteView;
            ViewModelBinder.Bind(_toolsPaletteViewModel, _toolsPaletteView, null);

            _browserPaletteViewModel = IoC.Get<BrowserPaletteViewModel>();
            _browserPaletteView = new BrowserPaletteView();
            ViewModelBinder.Bind(_browserPaletteViewModel, _browserPaletteView, null);

            _itemsPaletteViewModel = IoC.Get<ItemsPaletteViewModel>();
            _itemsPaletteView = new ItemsPaletteView();
            ViewModelBinder.Bind(_itemsPaletteViewModel, _itemsPaletteView, null);

            InitializeToolsPalette();
            InitializeBrowserPalette();
            InitializeItemsPalette();

            // Gives the zoning service a callback that refreshes the browser palette without it
            // referencing this class.
            _zoningService.UpdatePaletteContent = UpdatePaletteContent;
        }

        /// <summary>
        /// The null check makes repeated calls keep the first palette set, its title and its
        /// content.
        /// </summary>
        public static void InitializeBrowserPalette()
		{
			_fc1Logger.Information(FC1LoggerForWhat.NONE, "PaletteManager/InitializeBrowserPalette");

			if (_browserPaletteSet == null)
			{
                _browserPaletteSet = new PaletteSet(_multiLanguagesService.GetString("plans.zoning.your_FC_project"), "", browserPaletteGuid);
				_browserPaletteSet.Style = (PaletteSetStyles.ShowPropertiesMenu | PaletteSetStyles.ShowAutoHideButton | PaletteSetStyles.ShowCloseButton);
				_browserPaletteSet.MinimumSize = new System.Drawing.Size(250, 197);
				// The icon is built from image bytes held in the resources.
				_browserPaletteSet.Icon = new System.Drawing.Icon(new System.IO.MemoryStream(Images.Belnovik_v2));

				_browserPaletteSet.AddVisual("ZENVERO.BrowserPalette", _browserPaletteView);
			}
        }

        /// <summary>
        /// Unlike the other two sets, this one gets no minimum size and may dock only on the left
        /// or right side.
        /// </summary>
        public static void InitializeItemsPalette()
        {
            _fc1Logger.Information(FC1LoggerForWhat.NONE, "PaletteManager/InitializeItemsPalette");

            if (_itemsPaletteSet == null)
            {
                _itemsPaletteSet = new PaletteSet(_multiLanguagesService.GetString("lateral_bar.empty.description"), "", itemssPaletteGuid);
                _itemsPaletteSet.Style = (PaletteSetStyles.ShowPropertiesMenu | PaletteSetStyles.ShowAutoHideButton | PaletteSetStyles.ShowCloseButton);
                _itemsPaletteSet.Icon = new System.Drawing.Icon(new System.IO.MemoryStream(Images.Belnovik_v2));

                _itemsPaletteSet.AddVisual("ZENVERO.ItemsPalette", _itemsPaletteView);
                _itemsPaletteSet.DockEnabled = DockSides.Left | DockSides.Right;
            }
        }

        public static void InitializeToolsPalette()
		{
			_fc1Logger.Information(FC1LoggerForWhat.NONE, "PaletteManager/InitializeToolsPalette");

            if (_toolsPaletteSet == null)
			{
                _toolsPaletteSet = new PaletteSet(_multiLanguagesService.GetString("plans.palette.title"), "", toolsPaletteGuid);
				
                _toolsPaletteSet.Style = (PaletteSetStyles.ShowPropertiesMenu | PaletteSetStyles.ShowAutoHideButton | PaletteSetStyles.ShowCloseButton);
				_toolsPaletteSet.MinimumSize = new System.Drawing.Size(250, 197);
				_toolsPaletteSet.Icon = new System.Drawing.Icon(new System.IO.MemoryStream(Images.Belnovik_v2));

				_toolsPaletteSet.AddVisual("ZENVERO.ToolsPalette", _toolsPaletteView);
			}
		}

		/// <summary>
		/// Only the browser palette is checked; the state of the tools and items palettes does not
		/// affect the result.
		/// </summary>
		public static bool IsPaletteVisible()
		{
			if (_browserPaletteSet == null || !_browserPaletteSet.Visible)
				return false;

			return true;
		}

        /// <summary>
        /// The items palette is left as it is; selecting an observation or form block shows it
        /// through UpdateItemsPalette.
        /// </summary>
        public static void Show()
		{
			_fc1Logger.Information(FC1LoggerForWhat.NONE, "PaletteManager/Show");
			_browserPaletteSet.Visible = true;
			_toolsPaletteSet.Visible = true;
        }

        public static void UnShow()
        {
            _fc1Logger.Information(FC1LoggerForWhat.NONE, "PaletteManager/UnShow");
            _browserPaletteSet.Visible = false;
            _toolsPaletteSet.Visible = false;
            _itemsPaletteSet.Visible = false;
        }

        public static void UpdateTheme(bool isDarkTheme)
		{
			_fc1Logger.Information(FC1LoggerForWhat.NONE, "PaletteManager/UpdateTheme");
			_browserPaletteViewModel.UpdateTheme(isDarkTheme);
			_toolsPaletteViewModel.UpdateTheme(isDarkTheme);
            _itemsPaletteViewModel.UpdateTheme(isDarkTheme);
        }

        /// <summary>
        /// Logs only when a project with an id is set, but always forwards the document to the
        /// browser view model.
        /// </summary>
        public static void SwitchDocumentProcess(Document document)
		{
            if (_contextService.Project != null && !string.IsNullOrEmpty(_contextService.Project.Id))
                _fc1Logger.Information(FC1LoggerForWhat.NONE, "PaletteManager/SwitchDocumentProcess");
            
			_browserPaletteViewModel.SwitchDocumentProcess(document);
		}

		public static void UpdateToolPalette(bool IsZoningFIle)
		{
			_fc1Logger.Information(FC1LoggerForWhat.NONE, "PaletteManager/UpdateToolPalette");
			_toolsPaletteViewModel.IsZoningDrawing = IsZoningFIle;
		}

		/// <summary>
		/// Always returns true; the bool return matches the delegate stored on the zoning service
		/// in Initialize.
		/// </summary>
		public static bool UpdatePaletteContent()
		{
			_fc1Logger.Information(FC1LoggerForWhat.NONE, "PaletteManager/UpdatePaletteContent");

			_browserPaletteViewModel.RefreshZoningDisplay();
			return true;
		}

        public static void UpdateItemsPalette()
        {
            _fc1Logger.Information(FC1LoggerForWhat.NONE, "PaletteManager/UpdateItemsPalette");
            _itemsPaletteSet.Visible = true;
        }

        public static void UpdateItemsPalette(Point3d blockPoint)
        {
            _fc1Logger.Information(FC1LoggerForWhat.NONE, "PaletteManager/UpdateItemsPalette");
            _itemsPaletteSet.Visible = true;
        }

        /// <summary>
        /// A floating items palette is hidden and a docked one stays visible; any exception raised
        /// here is ignored.
        /// </summary>
        public static void UpdateItemsPaletteOff()
        {
            _fc1Logger.Information(FC1LoggerForWhat.NONE, "PaletteManager/UpdateItemsPaletteOff");
            try
            {
                if (_itemsPaletteSet.Dock == DockSides.None)
                    _itemsPaletteSet.Visible = false;
            }
            catch { }
        }

        /// <summary>
        /// Hides the items palette whatever its dock state, then clears the active document's
        /// implied selection; each step has its own try, so a failure in the first does not stop
        /// the second.
        /// </summary>
        public static void UpdateItemsPaletteOffForce()
        {
            try
            {
                _fc1Logger.Information(FC1LoggerForWhat.NONE, "PaletteManager/UpdateItemsPaletteOffForce");
                _itemsPaletteSet.Visible = false;
            }
            catch { }
            try
            {
                Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                acDoc.Editor.SetImpliedSelection(new ObjectId[0]);
            } 
            catch { }
        }

        public static BrowserPaletteViewModel GetBrowserModelInstance()
        {
            return _browserPaletteViewModel;
        }

        /// <summary>
        /// Resets all three sets to floating palettes of 350 by 600 placed side by side: orders 1,
        /// 2 and 3 give x = 250, 400 and 550, all at y = 200.
        /// </summary>
        public static void ReinitPaletts()
        {
            PaletteManager.ReinitPaletts(PaletteManager._browserPaletteSet, 1);
            PaletteManager.ReinitPaletts(PaletteManager._toolsPaletteSet, 2);
            PaletteManager.ReinitPaletts(PaletteManager._itemsPaletteSet, 3);
        }

        /// <summary>
        /// Made visible while its dock, window state, size and position are reset, then given back
        /// the visibility it had before.
        /// </summary>
        private static void ReinitPaletts(PaletteSet palette, int order)
        {
            bool visible = palette.Visible;
            palette.Visible = true;
            palette.Dock = DockSides.None;
            palette.WindowState = Autodesk.AutoCAD.Windows.Window.State.Normal;
            palette.RolledUp = false;
            palette.Size = new System.Drawing.Size(350, 600);
            // This 250 by 200 minimum replaces the 250 by 197 set at creation for the browser and
            // tools sets, and gives the items set a minimum for the first time.
            palette.MinimumSize = new System.Drawing.Size(250, 200);
            palette.TitleBarLocation = PaletteSetTitleBarLocation.Left;
            palette.Location = new System.Drawing.Point(100 + (order * 150), 200);
            palette.RecalculateDockSiteLayout();
            palette.Visible = visible;
        }

    }
}
