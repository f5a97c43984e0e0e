/*
 * Adds check-in/checkout, filing and insert-from-library actions to Word through Add-in Express
 * command bar and ribbon buttons, handing documents to an external application through bridge
 * proxies. Each action closes the active document and passes its path to a proxy call, then
 * reopens a file chosen by the returned result code; checkout and the filing paths first save the
 * document into a fresh temp folder, and check-in and insert save it in place. A Stopwatch per
 * Word DocID is started on open and window activation, stopped on deactivation and close, and read
 * when a time entry is raised after a successful check-in or filing. Startup hands the check-in
 * and insert buttons to WordUtil and subscribes Word's DocumentChange and DocumentOpen events, so
 * WordUtil.SetButtonState runs once at startup and again on each document change.
 */
using Microsoft.Office.Interop.Word;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AddinExpress.MSO;
using TALDAREN.Ui.Office.AddIns;
using TALDAREN.Ui.Office.AddIns.Misc;
using TALDARENOfficeBridgeLibrary;
using TALDARENOfficeBridgeLibrary.AddInLogger;
using TALDAREN.Ui.Office.AddIns.Forms;

namespace ZenraDex
{
    [ProgId("ZenraDex.AddinModule")]
    [Guid("6F7FE797-0CCD-44DD-A8F6-9418700D42D3")]
    public partial class AddinModule : ADXAddinModule
    {
        /// <summary>
        /// Keyed by Word's Document.DocID, one Stopwatch per document; Stop does not reset, so time
        /// adds up across activations: active 2 minutes, deactivated, then active 3 more gives
        /// Elapsed of 5 minutes when it is read.
        /// </summary>
        private Dictionary<int, Stopwatch> openDuration = new Dictionary<int, Stopwatch>();
        /// <summary>
        /// Temp copies of documents that had unsaved changes and no file at their FullName when a
        /// filing began; for those, the copy in the temp folder is the only copy. Entries are
        /// removed by deleting each entry's whole parent folder, then the list is cleared.
        /// </summary>
        IList<string> _cancelFiles = new List<string>();

        #region Constructors

        /// <summary>
        /// Visual styles are enabled before InitializeComponent so WinForms windows created later,
        /// such as the check-in dialog and message boxes, pick them up.
        /// </summary>
        public AddinModule()
        {
            System.Windows.Forms.Application.EnableVisualStyles();
            InitializeComponent();
        }

        #endregion
        #region Component Designer generated code
        /// <summary>
        /// Required by designer
        /// </summary>
        private IContainer components;
        private ADXCommandBar adxCommandBar;
        /// <summary>
        /// Its Caption is the only state OnCheckinCheckoutClicked reads to choose between check-in
        /// and checkout, for ribbon clicks as well as command bar clicks.
        /// </summary>
        private ADXCommandBarButton adxCommandBarCheckinCheckoutButton;
        private ImageList imageList16x16;
        private ADXCommandBarButton adxCommandBarFileAsButton;
        private ADXCommandBarButton adxCommandBarInsertFromLibraryButton;
        private ADXRibbonTab adxEvolveRibbonTab;
        private ADXRibbonGroup adxEvolveRibbonGroup;
        private ADXRibbonButton adxRibbonCheckinCheckoutButton;
        private ImageList imageList32x32;
        private ADXRibbonButton adxRibbonFileButton;
        private ADXRibbonButton adxRibbonInsertFromLibraryButton;
        /// <summary>
        /// Routes Word's window activate, window deactivate and before-close events to the
        /// stopwatch handlers at the end of the class.
        /// </summary>
        private ADXWordAppEvents adxWordEvents;
        /// <summary>
        /// Its Text is compared case-insensitively with "yes" after a successful check-in or filing
        /// to decide whether a time entry is sent; the item captions come from resources.
        /// </summary>
        private ADXRibbonComboBox costOnCheckInDropDown;
        private ADXRibbonItem costYesItem;
        private ADXRibbonItem costNoItem;

        // NOTE: The following procedure is required by the Add-in Express Add-in Module Designer
        // It can be modified using the Add-in Express Add-in Module Designer  
        // (double-click the add-in module's blank area to open the module in the Designer,
        // then right-click an empty area in the Designer and click "Edit in Code")
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AddinModule));
            this.adxCommandBar = new AddinExpress.MSO.ADXCommandBar(this.components);
            this.adxCommandBarCheckinCheckoutButton = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.imageList16x16 = new System.Windows.Forms.ImageList(this.components);
            this.adxCommandBarFileAsButton = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.adxCommandBarInsertFromLibraryButton = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.adxEvolveRibbonTab = new AddinExpress.MSO.ADXRibbonTab(this.components);
            this.adxEvolveRibbonGroup = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.adxRibbonCheckinCheckoutButton = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.imageList32x32 = new System.Windows.Forms.ImageList(this.components);
            this.adxRibbonFileButton = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRibbonInsertFromLibraryButton = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.costOnCheckInDropDown = new AddinExpress.MSO.ADXRibbonComboBox(this.components);
            this.costYesItem = new AddinExpress.MSO.ADXRibbonItem(this.components);
            this.costNoItem = new AddinExpress.MSO.ADXRibbonItem(this.components);
            this.adxWordEvents = new AddinExpress.MSO.ADXWordAppEvents(this.components);
            // 
            // adxCommandBar
            // 
            resources.ApplyResources(this.adxCommandBar, "adxCommandBar");
            this.adxCommandBar.CommandBarTag = "26af5b74-97b3-41ef-a318-5b7095072a87";
            this.adxCommandBar.Controls.Add(this.adxCommandBarCheckinCheckoutButton);
            this.adxCommandBar.Controls.Add(this.adxCommandBarFileAsButton);
            this.adxCommandBar.Controls.Add(this.adxCommandBarInsertFromLibraryButton);
            this.adxCommandBar.SupportedApps = ((AddinExpress.MSO.ADXOfficeHostApp)(AddinExpress.MSO.ADXOfficeHostApp.ohaWord));
            this.adxCommandBar.UpdateCounter = 13;
            this.adxCommandBar.UseForRibbon = true;
            // 
            // adxCommandBarCheckinCheckoutButton
            // 
            resources.ApplyResources(this.adxCommandBarCheckinCheckoutButton, "adxCommandBarCheckinCheckoutButton");
            this.adxCommandBarCheckinCheckoutButton.ControlTag = "ddda4ba4-0f8f-4a87-ba76-622bf773ca94";
            this.adxCommandBarCheckinCheckoutButton.Image = 0;
            this.adxCommandBarCheckinCheckoutButton.ImageList = this.imageList16x16;
            this.adxCommandBarCheckinCheckoutButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxCommandBarCheckinCheckoutButton.Style = AddinExpress.MSO.ADXMsoButtonStyle.msoButtonIconAndCaption;
            this.adxCommandBarCheckinCheckoutButton.UpdateCounter = 12;
            this.adxCommandBarCheckinCheckoutButton.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.OnCheckinCheckoutCommandBarButtonClicked);
            // 
            // imageList16x16
            // 
            this.imageList16x16.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList16x16.ImageStream")));
            this.imageList16x16.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList16x16.Images.SetKeyName(0, "CheckinCheckout.png");
            this.imageList16x16.Images.SetKeyName(1, "FileAs.png");
            this.imageList16x16.Images.SetKeyName(2, "InsertFromLibrary.png");
            // 
            // adxCommandBarFileAsButton
            // 
            resources.ApplyResources(this.adxCommandBarFileAsButton, "adxCommandBarFileAsButton");
            this.adxCommandBarFileAsButton.ControlTag = "81a7610f-bb9b-42a9-89fb-039e2fa7bc0a";
            this.adxCommandBarFileAsButton.Image = 1;
            this.adxCommandBarFileAsButton.ImageList = this.imageList16x16;
            this.adxCommandBarFileAsButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxCommandBarFileAsButton.Style = AddinExpress.MSO.ADXMsoButtonStyle.msoButtonIconAndWrapCaptionBelow;
            this.adxCommandBarFileAsButton.UpdateCounter = 12;
            this.adxCommandBarFileAsButton.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.OnFileAsCommandBarButtonClicked);
            // 
            // adxCommandBarInsertFromLibraryButton
            // 
            resources.ApplyResources(this.adxCommandBarInsertFromLibraryButton, "adxCommandBarInsertFromLibraryButton");
            this.adxCommandBarInsertFromLibraryButton.ControlTag = "c69909be-7fcf-4f39-9ffd-ae64b1d0dfdf";
            this.adxCommandBarInsertFromLibraryButton.Image = 2;
            this.adxCommandBarInsertFromLibraryButton.ImageList = this.imageList16x16;
            this.adxCommandBarInsertFromLibraryButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxCommandBarInsertFromLibraryButton.Style = AddinExpress.MSO.ADXMsoButtonStyle.msoButtonIconAndWrapCaptionBelow;
            this.adxCommandBarInsertFromLibraryButton.UpdateCounter = 10;
            this.adxCommandBarInsertFromLibraryButton.Visible = false;
            this.adxCommandBarInsertFromLibraryButton.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.OnInsertFromLibraryCommandBarButtonClicked);
            // 
            // adxEvolveRibbonTab
            // 
            resources.ApplyResources(this.adxEvolveRibbonTab, "adxEvolveRibbonTab");
            this.adxEvolveRibbonTab.Controls.Add(this.adxEvolveRibbonGroup);
            this.adxEvolveRibbonTab.Id = "adxRibbonTab_5852994a1bc84deba337c3e21946c720";
            this.adxEvolveRibbonTab.Ribbons = ((AddinExpress.MSO.ADXRibbons)(AddinExpress.MSO.ADXRibbons.msrWordDocument));
            // 
            // adxEvolveRibbonGroup
            // 
            resources.ApplyResources(this.adxEvolveRibbonGroup, "adxEvolveRibbonGroup");
            this.adxEvolveRibbonGroup.Controls.Add(this.adxRibbonCheckinCheckoutButton);
            this.adxEvolveRibbonGroup.Controls.Add(this.adxRibbonFileButton);
            this.adxEvolveRibbonGroup.Controls.Add(this.adxRibbonInsertFromLibraryButton);
            this.adxEvolveRibbonGroup.Controls.Add(this.costOnCheckInDropDown);
            this.adxEvolveRibbonGroup.Id = "adxRibbonGroup_7fd186eaa829456d8e41bc99f80dcccb";
            this.adxEvolveRibbonGroup.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxEvolveRibbonGroup.Ribbons = ((AddinExpress.MSO.ADXRibbons)(AddinExpress.MSO.ADXRibbons.msrWordDocument));
            // 
            // adxRibbonCheckinCheckoutButton
            // 
            resources.ApplyResources(this.adxRibbonCheckinCheckoutButton, "adxRibbonCheckinCheckoutButton");
            this.adxRibbonCheckinCheckoutButton.Id = "adxRibbonButton_eca080fe6ff74406a4451471a72b0014";
            this.adxRibbonCheckinCheckoutButton.Image = 0;
            this.adxRibbonCheckinCheckoutButton.ImageList = this.imageList32x32;
            this.adxRibbonCheckinCheckoutButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonCheckinCheckoutButton.Ribbons = ((AddinExpress.MSO.ADXRibbons)(AddinExpress.MSO.ADXRibbons.msrWordDocument));
            this.adxRibbonCheckinCheckoutButton.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.adxRibbonCheckinCheckoutButton.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.OnCheckinCheckoutRibbonButtonClicked);
            // 
            // imageList32x32
            // 
            this.imageList32x32.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList32x32.ImageStream")));
            this.imageList32x32.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList32x32.Images.SetKeyName(0, "CheckinCheckout.png");
            this.imageList32x32.Images.SetKeyName(1, "FileAs.png");
            this.imageList32x32.Images.SetKeyName(2, "InsertFromLibrary.png");
            // 
            // adxRibbonFileButton
            // 
            resources.ApplyResources(this.adxRibbonFileButton, "adxRibbonFileButton");
            this.adxRibbonFileButton.Id = "adxRibbonButton_c2e36133d2fb4a94938b58b2cf061a17";
            this.adxRibbonFileButton.Image = 1;
            this.adxRibbonFileButton.ImageList = this.imageList32x32;
            this.adxRibbonFileButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonFileButton.Ribbons = ((AddinExpress.MSO.ADXRibbons)(AddinExpress.MSO.ADXRibbons.msrWordDocument));
            this.adxRibbonFileButton.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.adxRibbonFileButton.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.OnFileAsRibbonButtonClicked);
            // 
            // adxRibbonInsertFromLibraryButton
            // 
            resources.ApplyResources(this.adxRibbonInsertFromLibraryButton, "adxRibbonInsertFromLibraryButton");
            this.adxRibbonInsertFromLibraryButton.Id = "adxRibbonButton_b50ec83ea08742baa2f48d43fd5f2e88";
            this.adxRibbonInsertFromLibraryButton.Image = 2;
            this.adxRibbonInsertFromLibraryButton.ImageList = this.imageList32x32;
            this.adxRibbonInsertFromLibraryButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonInsertFromLibraryButton.Ribbons = ((AddinExpress.MSO.ADXRibbons)(AddinExpress.MSO.ADXRibbons.msrWordDocument));
            this.adxRibbonInsertFromLibraryButton.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.adxRibbonInsertFromLibraryButton.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.OnInsertFromLibraryRibbonButtonClicked);
            // 
            // costOnCheckInDropDown
            // 
            resources.ApplyResources(this.costOnCheckInDropDown, "costOnCheckInDropDown");
            this.costOnCheckInDropDown.Id = "adxRibbonComboBox_a66706a864154862a7943b15e1f8df61";
            this.costOnCheckInDropDown.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.costOnCheckInDropDown.Items.Add(this.costYesItem);
            this.costOnCheckInDropDown.Items.Add(this.costNoItem);
            this.costOnCheckInDropDown.Ribbons = ((AddinExpress.MSO.ADXRibbons)(AddinExpress.MSO.ADXRibbons.msrWordDocument));
            // 
            // costYesItem
            // 
            resources.ApplyResources(this.costYesItem, "costYesItem");
            this.costYesItem.Id = "adxRibbonItem_5cf72bea0f814d02a90f291d41ba41c7";
            this.costYesItem.ImageTransparentColor = System.Drawing.Color.Transparent;
            // 
            // costNoItem
            // 
            resources.ApplyResources(this.costNoItem, "costNoItem");
            this.costNoItem.Id = "adxRibbonItem_a8cd75ce379c494a8beca844c1a7a8bb";
            this.costNoItem.ImageTransparentColor = System.Drawing.Color.Transparent;
            // 
            // adxWordEvents
            // 
            this.adxWordEvents.DocumentBeforeClose += new AddinExpress.MSO.ADXHostBeforeAction_EventHandler(this.adxWordEvents_DocumentBeforeClose);
            this.adxWordEvents.WindowActivate += new AddinExpress.MSO.ADXHostWindow_EventHandler(this.adxWordEvents_WindowActivate);
            this.adxWordEvents.WindowDeactivate += new AddinExpress.MSO.ADXHostWindow_EventHandler(this.adxWordEvents_WindowDeactivate);
            //
            // Resources
            // 
            resources.ApplyResources(this, "$this");
            // 
            // AddinModule
            // 
            this.RegisterForAllUsers = true;
            this.SupportedApps = ((AddinExpress.MSO.ADXOfficeHostApp)(AddinExpress.MSO.ADXOfficeHostApp.ohaWord));
            this.AddinStartupComplete += new AddinExpress.MSO.ADXEvents_EventHandler(this.OnAddinModuleStartupComplete);
        }
        /// <summary>
        /// This procedure is required by the Designer
        /// It can be modified using the Designer.  
        /// Do not modify it using the code editor.
        /// </summary>
        public override IContainer GetContainer()
        {
            // Creates the container on demand, so a call made before InitializeComponent still
            // gets a non-null container.
            if (components == null)
                components = new Container();
            return components;
        }
        #endregion

        #region Add-in Express automatic code

        // Required by Add-in Express - do not modify
        // the methods within this region

        [ComRegisterFunction()]
        public static void AddinRegister(Type t)
        {
            // Runs when the assembly is registered for COM and hands registration of this module
            // type to the Add-in Express base class.
            ADXRegister(t);
        }

        [ComUnregisterFunction()]
        public static void AddinUnregister(Type t)
        {
            // Counterpart of AddinRegister, run when the assembly is unregistered for COM.
            ADXUnregister(t);
        }

        public override void UninstallControls()
        {
            // No behaviour beyond the base class; the override only forwards.
            base.UninstallControls();
        }

        public static AddinModule CurrentInstance
        {
            get
            {
                // The "as" cast yields null if the module instance held by the base class is not
                // an AddinModule.
                return ADXAddinModule.CurrentInstance as AddinModule;
            }
        }

        #endregion
        #region Old Things
        /// <summary>
        /// To get ahold of Word Instance
        /// </summary>
        public Microsoft.Office.Interop.Word._Application WordApp
        {
            // Null when the host is not Word, because of the "as" cast.
            get { return this.HostApplication as Microsoft.Office.Interop.Word._Application; }
        }
        #endregion

        #region Document Event Handlers
        /// <summary>
        /// Hands WordUtil the check-in and insert buttons (2003 = command bar, 2007 = ribbon), follows
        /// the active document and sets the first state.
        /// </summary>
        private void OnAddinModuleStartupComplete(object sender, EventArgs e)
        {
            // The 2003 fields get the command bar buttons and the 2007 fields the ribbon buttons;
            // the checkout failure path later sets caption, visibility and enabled state on both
            // through these fields.
            WordUtil.checkinCheckoutButton2003 = this.adxCommandBarCheckinCheckoutButton;
            WordUtil.insertFromLibraryButton2003 = this.adxCommandBarInsertFromLibraryButton;
            WordUtil.checkinCheckoutButton2007 = this.adxRibbonCheckinCheckoutButton;
            WordUtil.insertFromLibraryButton2007 = this.adxRibbonInsertFromLibraryButton;

            // The cast to Application is needed because DocumentChange and DocumentOpen belong to
            // its events interface; these two are subscribed directly here rather than through
            // adxWordEvents.
            var wordEvents = (Microsoft.Office.Interop.Word.Application)WordApp;
            wordEvents.DocumentChange += new ApplicationEvents4_DocumentChangeEventHandler(OnDocumentChange);
            wordEvents.DocumentOpen += new ApplicationEvents4_DocumentOpenEventHandler(OnDocumentOpen);
            // Sets the first button state for whatever document is active when startup completes.
            WordUtil.SetButtonState();
        }

        // Events to appear to user
        private void OnDocumentChange()
        {
            // Word raises DocumentChange when the active document changes, including after opens
            // and closes, so the button state follows the document in front.
            WordUtil.SetButtonState();
        }

        private void OnDocumentOpen(Document doc)
        {
            // The stopwatch starts as soon as the document opens, before any window activation
            // event for it.
            StartStopWatch(doc.DocID);
        }

        /// <summary>
        /// Stops every other document's stopwatch first, so through this path only the newest
        /// document's time runs: doc 1 running, doc 2 opens, doc 1 stops and doc 2 starts.
        /// </summary>
        private void StartStopWatch(int docID)
        {
            foreach (var item in openDuration
                .Where(kvp => kvp.Key != docID)
                .Select(kvp => kvp.Value))
            {
                item.Stop();
            }

            // A new entry starts at zero; an existing one resumes from its total, and Start on an
            // already running watch changes nothing.
            if (!openDuration.ContainsKey(docID))
            {
                openDuration[docID] = new Stopwatch();
            }

            openDuration[docID].Start();
        }

        /// <summary>
        /// Creates an entry even for an unknown DocID, so a later lookup finds a stopped watch with
        /// zero elapsed rather than no key.
        /// </summary>
        private void StopStopWatch(int docID)
        {
            if (!openDuration.ContainsKey(docID))
            {
                openDuration[docID] = new Stopwatch();
            }

            openDuration[docID].Stop();
        }
        #endregion

        #region Helper methods

        /// <summary>
        /// Probes the bridge by reading a config value; the value is ignored and only whether the
        /// call throws matters, with any exception logged and reported as false.
        /// </summary>
        private bool IsEvolveRunning(WordBridgeProxy proxy)
        {
            try
            {
                proxy.GetConfigValue("taldaren.test.value");
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Both click sources end here; the mode comes from the command bar caption compared with
        /// the WordStates names, ignoring case, and if it matches neither, nothing more happens
        /// after the properties are read.
        /// </summary>
        private void OnCheckinCheckoutClicked(object sender)
        {
            // A new proxy per click; no proxy state is carried between clicks.
            var proxy = new WordBridgeProxy();

            // Checked before anything is saved or closed, so a failed probe leaves the document
            // untouched.
            if (!IsEvolveRunning(proxy))
            {
                MessageBox.Show("Evolve is not currently running");
                return;
            }

            // Path and DocID are captured now because ActiveDocument refers to another document,
            // or none, once this one is closed; oldDocID is the key used for the stopwatch read
            // after check-in.
            var filePath = WordUtil.Application.ActiveDocument.FullName;
            var oldDocID = WordUtil.Application.ActiveDocument.DocID;

            // Name without extension is what the narration uses: "Brief.docx" gives "Brief", so
            // the default format yields "Drafting Brief".
            var fileName = Path.GetFileNameWithoutExtension(WordUtil.Application.ActiveDocument.Name);
            var fileLocation = filePath;
            var fileTag = string.Empty;

            Microsoft.Office.Core.DocumentProperties docProperties = WordUtil.Application.ActiveDocument.CustomDocumentProperties;
            // Indexing a custom property that does not exist throws; the empty catch leaves
            // fileTag empty in that case.
            try
            {
                Microsoft.Office.Core.DocumentProperty docProperty = docProperties["matternumber"];

                if (docProperty != null && !string.IsNullOrEmpty(Convert.ToString(docProperty.Value)))
                {
                    fileTag = Convert.ToString(docProperty.Value);
                }
            }
            catch { }

            if (String.Compare(this.adxCommandBarCheckinCheckoutButton.Caption, WordStates.Checkin.ToString(), true) == 0)
            {
                // A DocumentId of -1 means there is no stored document information; the method
                // returns before saving or closing.
                int documentId = WordUtil.DocumentId;
                if (documentId == -1)
                {
                    MessageBox.Show(String.Format("Could not find the {0} information for this document", "Practice Evolve"));
                    return;
                }

                string dialogVersionTagText = null;
                string dialogMessageCommentText = null;
                int? dialogStatusTagNumber = null;
                // The dialog appears only when the config value equals "True" ignoring case;
                // otherwise version, comment and status stay null when passed to Checkin.
                if (String.Compare(proxy.GetConfigValue("taldaren.checkin.dialog"), bool.TrueString, true) == 0)
                {
                    Dictionary<int, string> documentStatuses = proxy.GetDocumentStatuses();

                    // Item1 is the current version tag and Item2 the status number; both prefill
                    // the dialog.
                    var currentDetail = proxy.GetDocumentVersionTagAndStatus(documentId);
                    dialogVersionTagText = currentDetail.Item1;
                    dialogStatusTagNumber = currentDetail.Item2;

                    var checkinDialog = new DocumentVersionCheckInDialog(documentStatuses, dialogVersionTagText, dialogStatusTagNumber);
                    checkinDialog.StartPosition = FormStartPosition.CenterParent;

                    // Cancelling disposes the dialog and returns before any save, so the document
                    // stays open and unchanged.
                    if (checkinDialog.ShowDialog() != DialogResult.OK)
                    {
                        checkinDialog.Dispose();
                        return;
                    }

                    // The values as edited in the dialog replace the prefilled ones for the
                    // Checkin call.
                    dialogVersionTagText = checkinDialog.Version;
                    dialogMessageCommentText = checkinDialog.Comment;
                    dialogStatusTagNumber = checkinDialog.Status;
                    checkinDialog.Dispose();
                }

                // Saving first writes the edits to filePath; the close that follows, without
                // saving again, leaves the file no longer held open by Word when Checkin runs.
                WordUtil.Application.ActiveDocument.Save();

                WordUtil.Application.ActiveDocument.Close(WdSaveOptions.wdDoNotSaveChanges, Type.Missing, Type.Missing);

                try
                {
                    // filePath goes by ref, so the reopen branches below use whatever path Checkin
                    // leaves in it.
                    CheckinCheckoutResult result = proxy.Checkin(documentId, ref filePath, dialogVersionTagText, dialogMessageCommentText, dialogStatusTagNumber);

                    // CouldntLock reopens without a message; NoResponse and NotCheckedOut reopen
                    // and explain; any other result carries on as a completed check-in.
                    if (result == CheckinCheckoutResult.CouldntLock)
                    {
                        WordUtil.Application.Documents.Open(filePath, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                        return;
                    }
                    else if (result == CheckinCheckoutResult.NoResponse)
                    {
                        WordUtil.Application.Documents.Open(filePath, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                        MessageBox.Show(String.Format("It was not possible to checkin this document. Please check to ensure that {0} is currently running.", "Practice Evolve"));
                        return;
                    }
                    else if (result == CheckinCheckoutResult.NotCheckedOut)
                    {
                        WordUtil.Application.Documents.Open(filePath, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                        MessageBox.Show("This document is currently not checked out by you.");
                        return;
                    }

                    // Runs only after a result that did not return above.
                    if (String.Compare(this.costOnCheckInDropDown.Text, "yes", true) == 0)
                    {
                        var costObject = new AddinCostObject();

                        // If the document never got a stopwatch, OpenedDuration keeps its default
                        // value.
                        if (openDuration.ContainsKey(oldDocID))
                        {
                            openDuration[oldDocID].Stop();
                            // The stopwatch is stopped before reading so the recorded time stops
                            // at checkin.
                            costObject.OpenedDuration = openDuration[oldDocID].Elapsed;
                        }

                        // The format comes from the bridge; null or empty falls back to "Drafting
                        // {0}", with {0} the file name without extension.
                        var narrationFormat = proxy.TimeEntryFormatString();
                        if (String.IsNullOrEmpty(narrationFormat))
                        {
                            narrationFormat = "Drafting {0}";
                        }

                        costObject.Narration = String.Format(narrationFormat, fileName);
                        costObject.DocumentID = documentId;

                        proxy.NewTimeEntry(costObject);
                    }

                    // When this option is on and the downloaded file exists, it is opened and the
                    // method returns, so the quit check below is skipped.
                    if (String.Compare(proxy.GetConfigValue("taldaren.word.report.after.checkin"), bool.TrueString, true) == 0)
                    {
                        filePath = proxy.DownloadDocument(documentId);

                        if (File.Exists(filePath))
                        {
                            WordUtil.Application.Documents.Open(filePath, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                            return;
                        }
                    }

                    // Word quits only when the option is on and no documents remain open after the
                    // check-in.
                    if (String.Compare(proxy.GetConfigValue("taldaren.word.close.on.last.checkin"), bool.TrueString, true) == 0 && WordUtil.Application.Documents.Count == 0)
                    {
                        WordUtil.Application.Quit(Type.Missing, Type.Missing, Type.Missing);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception after the close leaves the document closed; this only reports
                    // it.
                    MessageBox.Show(String.Format("An error occurred while attempting to checkin. Please ensure that {0} is currently running.", "Practice Evolve"));
                }
            }
            else if (String.Compare(adxCommandBarCheckinCheckoutButton.Caption, WordStates.Checkout.ToString(), true) == 0)
            {
                // Checkout path, taken when the caption equals the Checkout state name; the -1
                // check mirrors the check-in path.
                var documentId = WordUtil.DocumentId;
                if (documentId == -1)
                {
                    MessageBox.Show(String.Format("Could not find the {0} information for this document", "Practice Evolve"));
                    return;
                }

                // A new GUID folder per click keeps same-named files from different clicks apart.
                var tempOutputParentDirectory = String.Format("{0}\\{1}", Path.GetTempPath(), Guid.NewGuid());
                
                Directory.CreateDirectory(tempOutputParentDirectory);
                // filePath now names the temp copy while fileLocation keeps the original FullName
                // for Checkout; tempOutputFullFileName keeps the temp path for cleanup because
                // Checkout may replace filePath.
                var tempOutputFullFileName = filePath = String.Format("{0}\\{1}", tempOutputParentDirectory, Path.GetFileName(filePath));
                // SaveAs makes the open document point at the temp copy, and the close without
                // saving leaves the copy as written.
                WordUtil.Application.ActiveDocument.SaveAs(filePath);
                WordUtil.Application.ActiveDocument.Close(WdSaveOptions.wdDoNotSaveChanges);

                try
                {
                    // Receives the original location and the temp path by ref; the path after the
                    // call is what gets reopened.
                    CheckinCheckoutResult result = proxy.Checkout(documentId, fileLocation, ref filePath);

                    if (result == CheckinCheckoutResult.NoResponse)
                    {
                        MessageBox.Show(String.Format("It was not possible to checkout this document. Please check to ensure that {0} is currently running.", "Practice Evolve"));
                    }
                    else if (result == CheckinCheckoutResult.StaleData)
                    {
                        MessageBox.Show("Changes have been made to this document by another user.");
                    }
                    else if (result == CheckinCheckoutResult.CantCheckoutSecurity)
                    {
                        MessageBox.Show("You are unable to check out this document as security has been set on it by another user.");
                    }
                    else if (result == CheckinCheckoutResult.AlreadyCheckedOut)
                    {
                        MessageBox.Show("This document is currently checked out by another user.");
                    }

                    // Set Document as ReadOnly till Checkout works
                    if (result != CheckinCheckoutResult.Success)
                    {
                        // SetAttributes replaces all attributes, so the file ends up with ReadOnly
                        // alone.
                        File.SetAttributes(filePath, FileAttributes.ReadOnly);
                    }
                    else
                    {
                        // Cleanup after success: the temp copy, then its folder; Directory.Delete
                        // with false only removes an empty folder, and any failure is swallowed.
                        try
                        {
                            if (File.Exists(tempOutputFullFileName))
                            {
                                File.Delete(tempOutputFullFileName);
                            }
                            if (Directory.Exists(tempOutputParentDirectory))
                            {
                                Directory.Delete(tempOutputParentDirectory, false);
                            }
                        }
                        catch { }
                    }

                    // Reopened for every result that does not throw, using the path as it stands
                    // after Checkout.
                    WordUtil.Application.Documents.Open(filePath, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

                    if (result != CheckinCheckoutResult.Success)
                    {
                        // On failure both button sets are forced visible and enabled with the
                        // Checkout caption, so the next click takes the checkout path again.
                        WordUtil.checkinCheckoutButton2003.Visible = WordUtil.checkinCheckoutButton2007.Visible = true;
                        WordUtil.checkinCheckoutButton2003.Enabled = WordUtil.checkinCheckoutButton2007.Enabled = true;
                        WordUtil.checkinCheckoutButton2003.Caption = WordUtil.checkinCheckoutButton2007.Caption = WordStates.Checkout.ToString();
                    }
                }
                catch (Exception ex)
                {
                    // As with check-in, an exception here leaves the document closed and is only
                    // reported.
                    MessageBox.Show(String.Format("An error occurred while attempting to checkout. Please ensure that {0} is currently running.", "Practice Evolve"));
                }
            }
        }

        /// <summary>
        /// Saves the active document into a temp folder, reads its Title and custom properties,
        /// closes it and files the copy through OfficeUtil.File; the result decides which file is
        /// reopened and whether a time entry is raised.
        /// </summary>
        private void OnFileAsClicked(object sender)
        {
            var proxy = new WordBridgeProxy();

            try
            {
                var filePath = WordUtil.Application.ActiveDocument.FullName;
                var fileLocation = string.Empty;
                // One GUID folder per call, so the single file saved into it can be found again by
                // listing the folder.
                var tempOutputParentDirectory = String.Format("{0}\\{1}", Path.GetTempPath(), Guid.NewGuid());
                Directory.CreateDirectory(tempOutputParentDirectory);

                String tempOutputFileName;
                var tempOutputFullFileName = tempOutputFileName = String.Format("{0}\\{1}", tempOutputParentDirectory, Path.GetFileName(filePath));

                // With unsaved changes, an existing writable file is saved in place first; a
                // document with no file on disk is marked through fileLocation so its temp copy is
                // treated as its only copy; a read-only file keeps its edits only in the temp
                // copy.
                if (!WordUtil.Application.ActiveDocument.Saved)
                {
                    if (File.Exists(filePath))
                    {
                        if (!WordUtil.Application.ActiveDocument.ReadOnly)
                        {
                            WordUtil.Application.ActiveDocument.Save();
                        }
                    }
                    else
                    {
                        fileLocation = tempOutputFileName;
                    }
                }

                // The name read back from the folder is the one Word actually wrote, which can
                // differ from the requested name; index 0 is valid because the folder was created
                // empty for this call.
                WordUtil.Application.ActiveDocument.SaveAs(tempOutputFileName);
                tempOutputFileName = Directory.GetFiles(tempOutputParentDirectory)[0];


                // fileLocation is non-empty only for a document that had no file on disk; that
                // copy is recorded so a later cleanup can remove its folder.
                if (fileLocation != string.Empty)
                {
                    fileLocation = tempOutputFileName;
                    _cancelFiles.Add(fileLocation);
                }
                // The tag defaults to the temp file name; a non-empty Title replaces it with the
                // title plus the file's extension, so Title "Lease" on a .docx gives "Lease.docx".
                var fileTag = Path.GetFileName(tempOutputFileName);


                Microsoft.Office.Core.DocumentProperties docProperties = WordUtil.Application.ActiveDocument.BuiltInDocumentProperties;
                try
                {
                    Microsoft.Office.Core.DocumentProperty docProperty = docProperties["Title"];

                    if (docProperty != null && !string.IsNullOrEmpty(Convert.ToString(docProperty.Value)))
                    {
                        fileTag = String.Format("{0}{1}", Convert.ToString(docProperty.Value), Path.GetExtension(tempOutputFileName));
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("There now property of that type");
                }


                // Each custom property is read in its own try, so a missing one leaves its value
                // empty without skipping the others.
                Microsoft.Office.Core.DocumentProperties customDocProperties = WordUtil.Application.ActiveDocument.CustomDocumentProperties;

                var matterNumber = string.Empty;
                var infoId = string.Empty;
                var folderId = string.Empty;

                try
                {
                    Microsoft.Office.Core.DocumentProperty docProperty = customDocProperties["matternumber"];

                    if (docProperty != null && !string.IsNullOrEmpty(Convert.ToString(docProperty.Value)))
                    {
                        matterNumber = Convert.ToString(docProperty.Value);
                    }
                }
                catch (Exception ex) { }
                try
                {
                    Microsoft.Office.Core.DocumentProperty docProperty = customDocProperties["pe_infoid"];

                    if (docProperty != null && !string.IsNullOrEmpty(Convert.ToString(docProperty.Value)))
                    {
                        infoId = Convert.ToString(docProperty.Value);
                    }
                }
                catch (Exception ex) { }
                try
                {
                    Microsoft.Office.Core.DocumentProperty docProperty = customDocProperties["pe_folderid"];

                    if (docProperty != null && !string.IsNullOrEmpty(Convert.ToString(docProperty.Value)))
                    {
                        folderId = Convert.ToString(docProperty.Value);
                    }
                }
                catch (Exception ex) { }

                // DocID is read before the close because the document object is not usable
                // afterwards; it keys the stopwatch read for the time entry.
                var documentId = WordUtil.Application.ActiveDocument.DocID;

                // -1 stays only if neither branch below writes these; a failed TryParse sets its
                // output to 0.
                var parsedProfileInfoId = -1;
                var parsedProfileFolderId = -1;

                WordUtil.Application.ActiveDocument.Close(WdSaveOptions.wdDoNotSaveChanges);

                RecommendationFilingResult result;

                // Filing by info and folder id needs both present and numeric; otherwise it files
                // by matter number, which also returns an info id through the out parameter, used
                // later as MatterID.
                if (!String.IsNullOrEmpty(infoId) && !String.IsNullOrEmpty(folderId) && Int32.TryParse(infoId, out parsedProfileInfoId) && Int32.TryParse(folderId, out parsedProfileFolderId))
                {
                    // tempOutputFileName goes by ref, so the reopen after success uses the path
                    // the filing call leaves.
                    result = OfficeUtil.File(ref tempOutputFileName, fileTag, parsedProfileInfoId, parsedProfileFolderId, true);
                }
                else
                {
                    result = OfficeUtil.File(ref tempOutputFileName, fileTag, matterNumber, true, out parsedProfileInfoId);
                }

                // For a document that already had a file on disk, the temp copy and folder are
                // removed whatever the result, since the original file remains.
                if (fileLocation == string.Empty)
                {
                    try
                    {
                        if (File.Exists(tempOutputFullFileName))
                        {
                            File.Delete(tempOutputFullFileName);
                        }
                        if (Directory.Exists(tempOutputParentDirectory))
                        {
                            Directory.Delete(tempOutputParentDirectory, false);
                        }
                    }
                    catch { }
                }

                // Success reopens the original; when no original exists on disk the temp copy
                // recorded in fileLocation is opened instead.
                if (result == RecommendationFilingResult.Success)
                {
                    if (!File.Exists(filePath))
                    {
                        filePath = fileLocation;
                    }

                    WordUtil.Application.Documents.Open(filePath, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                }
                else if (result == RecommendationFilingResult.NoResponse)
                {
                    if (!File.Exists(filePath))
                    {
                        filePath = fileLocation;
                    }

                    WordUtil.Application.Documents.Open(filePath, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                    MessageBox.Show(String.Format("It was not possible to file the document at this time. Please check to ensure that {0} is currently running.", "Practice Evolve"));
                    return;
                }
                else
                {
                    // A cancelled filing reopens the document; a never-saved one's temp copy is its
                    // only copy, so it is kept out of the cleanup and reopened.
                    _cancelFiles.Remove(fileLocation);
                    // Every other pending temp copy has its whole parent folder deleted
                    // recursively, each failure swallowed, and the list is then cleared.
                    if (_cancelFiles.Count > 0)
                    {
                        foreach (var file in _cancelFiles)
                        {
                            try
                            {
                                if (File.Exists(file))
                                {
                                    Directory.Delete(Path.GetDirectoryName(file), true);
                                }
                            }
                            catch { }
                        }
                        _cancelFiles.Clear();
                    }

                    // Reopens the original if it exists, otherwise the kept temp copy, and returns
                    // so no time entry is raised.
                    WordUtil.Application.Documents.Open(File.Exists(filePath) ? filePath : fileLocation, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                    return;
                }

                // Reached only after Success, since the other results returned above.
                if (String.Compare(this.costOnCheckInDropDown.Text, "yes", true) == 0)
                {
                    var costObject = new AddinCostObject();

                    if (openDuration.ContainsKey(documentId))
                    {
                        openDuration[documentId].Stop();
                        // As in checkin, the stopwatch is stopped before reading.
                        costObject.OpenedDuration = openDuration[documentId].Elapsed;
                    }

                    var narrationFormat = proxy.TimeEntryFormatString();
                    if (String.IsNullOrEmpty(narrationFormat))
                    {
                        narrationFormat = "Drafting {0}";
                    }

                    // Narration uses the name of the filed file without extension, as the filing
                    // call left it in tempOutputFileName.
                    costObject.Narration = String.Format(narrationFormat, Path.GetFileNameWithoutExtension(tempOutputFileName));
                    // MatterID gets the info id parsed from the properties or returned by the
                    // matter-number filing.
                    costObject.MatterID = parsedProfileInfoId;

                    proxy.NewTimeEntry(costObject);
                }

                // Reopen the filed document
                WordUtil.Application.Documents.Open(tempOutputFileName, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            }
            catch (Exception ex)
            {
                // An exception after the close leaves the document closed; the handler only
                // reports it, in three message boxes.
                MessageBox.Show(ex.ToString());
                MessageBox.Show(ex.Message);
                MessageBox.Show(String.Format("An error occurred while attempting to file. Please ensure that {0} is currently running.", "Practice Evolve"));
            }
        }

        /// <summary>
        /// Marks the cursor position with a GUID, saves and closes the document, and asks the
        /// library bridge to insert content into the file at that marker before reopening it; on a
        /// false result the marker is removed again.
        /// </summary>
        private void OnInsertFromLibraryClicked(object sender)
        {
            try
            {
                var filePath = WordUtil.Application.ActiveDocument.FullName;

                // A fresh GUID per click gives a string that will not already be in the document,
                // so the bridge and the cleanup below can find exactly this spot.
                String uniqueIdString = Guid.NewGuid().ToString();
                WordUtil.Application.Selection.TypeText(uniqueIdString);

                // The marker must be in the saved file, because the bridge works on the file at
                // filePath while the document is closed.
                WordUtil.Application.ActiveDocument.Save();

                WordUtil.Application.ActiveDocument.Close(WdSaveOptions.wdDoNotSaveChanges, Type.Missing, Type.Missing);

                var result = (new LibraryBridgeProxy()).InsertFromLibrary(filePath, uniqueIdString);

                // Reopened whatever the result, so the user sees the file as the bridge left it.
                var doc = WordUtil.Application.Documents.Open(filePath, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

                doc.Activate();

                if (!result)
                {
                    // Delete the word we entered to search for finding where to put the content
                    Object missing = Type.Missing;
                    // Each range from StoryRanges is searched, so the marker is found whether the
                    // cursor sat in body text, a header or another story.
                    foreach (Microsoft.Office.Interop.Word.Range findRange in doc.StoryRanges)
                    {
                        findRange.Find.Text = uniqueIdString;
                        findRange.Find.Replacement.Text = string.Empty;
                        findRange.Find.Wrap = Microsoft.Office.Interop.Word.WdFindWrap.wdFindContinue;
                        // Named arguments are used because Execute has many optional parameters;
                        // the search and replacement text come from the Find properties set above,
                        // with Missing passed for the rest.
                        findRange.Find.Execute(Replace: Microsoft.Office.Interop.Word.WdReplace.wdReplaceAll, FindText: missing, MatchCase: missing, MatchWholeWord: missing, MatchWildcards: missing, MatchSoundsLike: missing, MatchAllWordForms: missing, Forward: missing, Wrap: missing, Format: missing, ReplaceWith: missing, MatchKashida: missing);
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception message is appended to the fixed text shown to the user.
                MessageBox.Show(String.Format("It's not possible to insert a precedent at this location in the document. {0}", ex.Message));
            }
        }

        #endregion

        #region Event handling

        #region Ribbon events
        /// <summary>
        /// Ribbon click wrapper; any exception escaping the shared handler is shown as a message
        /// box rather than passed back to Add-in Express.
        /// </summary>
        private void OnCheckinCheckoutRibbonButtonClicked(object sender, IRibbonControl control, bool pressed)
        {
            try
            {
                OnCheckinCheckoutClicked(sender);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Same wrapping for the ribbon filing button.
        /// </summary>
        private void OnFileAsRibbonButtonClicked(object sender, IRibbonControl control, bool pressed)
        {
            try
            {
                OnFileAsClicked(sender);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Same wrapping for the ribbon insert button, which shares its handler with the command
        /// bar button.
        /// </summary>
        private void OnInsertFromLibraryRibbonButtonClicked(object sender, IRibbonControl control, bool pressed)
        {
            try
            {
                OnInsertFromLibraryClicked(sender);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        #endregion

        #region CommandBar wrapper methods for BetalaunchVersion temporarily ...
        /// <summary>
        /// Command bar wrapper; it and the ribbon wrapper share one handler, so both buttons behave
        /// alike.
        /// </summary>
        private void OnCheckinCheckoutCommandBarButtonClicked(object sender)
        {
            try
            {
                OnCheckinCheckoutClicked(sender);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Command bar wrapper for insert from library, whose button is created hidden in
        /// InitializeComponent.
        /// </summary>
        private void OnInsertFromLibraryCommandBarButtonClicked(object sender)
        {
            try
            {
                OnInsertFromLibraryClicked(sender);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Command bar wrapper for filing, reaching the same handler as the ribbon button.
        /// </summary>
        private void OnFileAsCommandBarButtonClicked(object sender)
        {
            try
            {
                OnFileAsClicked(sender);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        #endregion



        /// <summary>
        /// This Method uses the document Properties to know where to File the document, does not prompt
        /// </summary>
        public void FileUsingDocProperty()
        {
            // Uses the same save-to-temp steps as OnFileAsClicked, then files the copy through the
            // best recommendation for the pe_infoid and pe_folderid properties.
            var proxy = new WordBridgeProxy();

            var filePath = WordUtil.Application.ActiveDocument.FullName;
            var fileLocation = string.Empty;
            // No separator is added between the two parts; the path relies on GetTempPath ending
            // with a directory separator.
            var tempOutputParentDirectory = String.Format("{0}{1}", Path.GetTempPath(), Guid.NewGuid());
            Directory.CreateDirectory(tempOutputParentDirectory);

            String tempOutputFileName = String.Format("{0}\\{1}", tempOutputParentDirectory, Path.GetFileName(filePath));

            // Same rule as the interactive filing: save an existing writable file in place, or
            // mark a never-saved document so its temp copy is recorded.
            if (!WordUtil.Application.ActiveDocument.Saved)
            {
                if (File.Exists(filePath))
                {
                    if (!WordUtil.Application.ActiveDocument.ReadOnly)
                    {
                        WordUtil.Application.ActiveDocument.Save();
                    }
                }
                else
                {
                    fileLocation = tempOutputFileName;
                }
            }

            WordUtil.Application.ActiveDocument.SaveAs(tempOutputFileName);
            // Index 0 is the only file in the new folder, the name Word actually wrote.
            tempOutputFileName = Directory.GetFiles(tempOutputParentDirectory)[0];


            if (fileLocation != string.Empty)
            {
                fileLocation = tempOutputFileName;
                _cancelFiles.Add(fileLocation);
            }


            // Missing custom properties leave the id strings empty, each read in its own try.
            Microsoft.Office.Core.DocumentProperties customDocProperties = WordUtil.Application.ActiveDocument.CustomDocumentProperties;

            var sfolderId = string.Empty;
            var sinfoId = string.Empty;

            try
            {
                Microsoft.Office.Core.DocumentProperty docProperty = customDocProperties["matternumber"];

                if (docProperty != null && !string.IsNullOrEmpty(Convert.ToString(docProperty.Value)))
                {
                    Convert.ToString(docProperty.Value);
                }
            }
            catch (Exception ex) { }
            try
            {
                Microsoft.Office.Core.DocumentProperty docProperty = customDocProperties["pe_infoid"];

                if (docProperty != null && !string.IsNullOrEmpty(Convert.ToString(docProperty.Value)))
                {
                    sinfoId = Convert.ToString(docProperty.Value);
                }
            }
            catch (Exception ex) { }
            try
            {
                Microsoft.Office.Core.DocumentProperty docProperty = customDocProperties["pe_folderid"];

                if (docProperty != null && !string.IsNullOrEmpty(Convert.ToString(docProperty.Value)))
                {
                    sfolderId = Convert.ToString(docProperty.Value);
                }
            }
            catch (Exception ex) { }

            // Convert.ToInt32 throws if either property is missing or not a number, before the
            // document is closed, so it stays open.
            var recommendations =
            proxy.GetBestRecommendation(Convert.ToInt32(sinfoId), Convert.ToInt32(sfolderId));
            // Closed only after the recommendations are fetched, so a throwing lookup keeps the
            // document open.
            WordUtil.Application.ActiveDocument.Close(WdSaveOptions.wdDoNotSaveChanges);

            // The first recommendation is accepted, or the default value when the list is empty;
            // NoResponse reopens the original path, any other result reopens the path
            // AcceptRecommendation leaves in tempOutputFileName.
            if (proxy.AcceptRecommendation(ref tempOutputFileName, recommendations.FirstOrDefault()) == RecommendationFilingResult.NoResponse)
            {
                WordUtil.Application.Documents.Open(filePath, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            }
            else
            {
                WordUtil.Application.Documents.Open(tempOutputFileName, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            }

            // Pending temp copies, including one added by this call, have their folders removed
            // recursively with failures swallowed, and the list is cleared.
            if (_cancelFiles.Count > 0)
            {
                foreach (var file in _cancelFiles)
                {
                    try
                    {
                        if (File.Exists(file))
                        {
                            Directory.Delete(Path.GetDirectoryName(file), true);
                        }
                    }
                    catch { }
                }
                _cancelFiles.Clear();
            }
        }

        /// <summary>
        /// This Method uses the Recommendations API to know where to File the document, does not prompt
        /// </summary>
        public void ThirdPartyFile(int infoid, int folderid)
        {
            var proxy = new WordBridgeProxy();


            var filePath = WordUtil.Application.ActiveDocument.FullName;
            var fileLocation = string.Empty;
            var tempOutputParentDirectory = String.Format("{0}{1}", Path.GetTempPath(), Guid.NewGuid());
            Directory.CreateDirectory(tempOutputParentDirectory);

            String tempOutputFileName = String.Format("{0}\\{1}", tempOutputParentDirectory, Path.GetFileName(filePath));

            if (!WordUtil.Application.ActiveDocument.Saved)
            {
                if (File.Exists(filePath))
                {
                    if (!WordUtil.Application.ActiveDocument.ReadOnly)
                    {
                        WordUtil.Application.ActiveDocument.Save();
                    }
                }
                else
                {
                    // A document with no file on disk gets its temp copy recorded so the cleanup
                    // below removes its folder.
                    fileLocation = tempOutputFileName;
                }
            }

            WordUtil.Application.ActiveDocument.SaveAs(tempOutputFileName);
            tempOutputFileName = Directory.GetFiles(tempOutputParentDirectory)[0];


            if (fileLocation != string.Empty)
            {
                fileLocation = tempOutputFileName;
                _cancelFiles.Add(fileLocation);
            }


            // Here the document is closed before the recommendation lookup, so an exception from
            // the lookup leaves it closed.
            WordUtil.Application.ActiveDocument.Close(WdSaveOptions.wdDoNotSaveChanges);


            // The lookup key joins both ids with a pipe: infoid 12 and folderid 34 give "12|34".
            var recommendation = proxy.GetRecommendation(infoid.ToString() + "|" + folderid.ToString());

            // NoResponse reopens the original path; any other result reopens the path left in
            // tempOutputFileName by AcceptRecommendation.
            if (proxy.AcceptRecommendation(ref tempOutputFileName, recommendation) == RecommendationFilingResult.NoResponse)
            {
                WordUtil.Application.Documents.Open(filePath, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            }
            else
            {
                WordUtil.Application.Documents.Open(tempOutputFileName, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            }

            // Pending temp folders are deleted recursively, each failure swallowed, and the list
            // is then cleared.
            if (_cancelFiles.Count > 0)
            {
                foreach (var file in _cancelFiles)
                {
                    try
                    {
                        if (File.Exists(file))
                        {
                            Directory.Delete(Path.GetDirectoryName(file), true);
                        }
                    }
                    catch { }
                }
                _cancelFiles.Clear();
            }
        }

        #endregion

        /// <summary>
        /// Activation starts the stopwatch of the window's document and stops all others; any
        /// failure, such as the cast giving null, is logged and not shown.
        /// </summary>
        private void adxWordEvents_WindowActivate(object sender, object hostObj, object window)
        {
            try
            {
                StartStopWatch((window as Window).Document.DocID);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Deactivation pauses only that document's stopwatch, so its total resumes on the next
        /// activation.
        /// </summary>
        private void adxWordEvents_WindowDeactivate(object sender, object hostObj, object window)
        {
            try
            {
                StopStopWatch((window as Window).Document.DocID);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Stops the closing document's stopwatch; errors are logged and e is left untouched, so
        /// the close goes ahead.
        /// </summary>
        private void adxWordEvents_DocumentBeforeClose(object sender, ADXHostBeforeActionEventArgs e)
        {
            try
            {
                StopStopWatch((sender as Document).DocID);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }


    }
}
