// Stand-in for Add-in Express's add-in module (AddinExpress.MSO): the host connects it, it hooks its
// ADXWordAppEvents components to the host's Word events and raises AddinStartupComplete. ADXRegister
// writes Word's add-in key; with no COM here it also names the type and assembly a host loads.
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Word;
using Microsoft.Win32;

namespace AddinExpress.MSO
{
    public delegate void ADXEvents_EventHandler(object sender, EventArgs e);
    public delegate void ADXHostBeforeAction_EventHandler(object sender, ADXHostBeforeActionEventArgs e);
    public delegate void ADXHostWindow_EventHandler(object sender, object hostObj, object window);

    /// <summary>
    /// Add-in Express gives these args a Cancel flag and the host object; this stub's are empty,
    /// and its before-close handler never sets cancel, so no handler can stop a close.
    /// </summary>
    public class ADXHostBeforeActionEventArgs : EventArgs { }

    public class ADXAddinModule : Component
    {
        public const string WordAddinsKey = @"Software\Microsoft\Office\Word\Addins\";

        public static ADXAddinModule CurrentInstance { get; private set; }

        public event ADXEvents_EventHandler AddinStartupComplete;
        public object HostApplication { get; private set; }
        public string AddinName { get; set; }
        public bool RegisterForAllUsers { get; set; }
        public ADXOfficeHostApp SupportedApps { get; set; }

        public virtual IContainer GetContainer()
        {
            return null;
        }

        /// <summary>The host loads the add-in.</summary>
        public void OnConnection(object application)
        {
            CurrentInstance = this;
            HostApplication = application;
            foreach (var events in GetContainer().Components.OfType<ADXWordAppEvents>())
                events.Hook((Application)application);
            AddinStartupComplete?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The host unloads the add-in.</summary>
        public void OnDisconnection()
        {
            UninstallControls();
            HostApplication = null;
            if (CurrentInstance == this)
                CurrentInstance = null;
        }

        public virtual void UninstallControls()
        {
            foreach (var events in GetContainer().Components.OfType<ADXWordAppEvents>())
                events.Unhook();
        }

        /// <summary>
        /// Add-in Express's ADXRegister also registers the module as a COM class; this stub writes
        /// only the Word add-in key, adding Type and Assembly values from which the host's
        /// LoadAddins creates the module without COM.
        /// </summary>
        public static void ADXRegister(Type t)
        {
            using (var module = (ADXAddinModule)Activator.CreateInstance(t))
            using (var key = RegistryRoot(module).CreateSubKey(WordAddinsKey + ProgId(t)))
            {
                key.SetValue("LoadBehavior", 3, RegistryValueKind.DWord);
                key.SetValue("FriendlyName", module.AddinName ?? t.Name);
                key.SetValue("Type", t.FullName);
                key.SetValue("Assembly", t.Assembly.Location);
            }
        }

        public static void ADXUnregister(Type t)
        {
            using (var module = (ADXAddinModule)Activator.CreateInstance(t))
                RegistryRoot(module).DeleteSubKeyTree(WordAddinsKey + ProgId(t), false);
        }

        static RegistryKey RegistryRoot(ADXAddinModule module)
        {
            return module.RegisterForAllUsers ? Registry.LocalMachine : Registry.CurrentUser;
        }

        static string ProgId(Type t)
        {
            var attribute = (ProgIdAttribute)Attribute.GetCustomAttribute(t, typeof(ProgIdAttribute));
            return attribute != null ? attribute.Value : t.FullName;
        }
    }

    /// <summary>Word's application events, raised for the module once it is connected.</summary>
    public class ADXWordAppEvents : Component
    {
        Application app;

        public ADXWordAppEvents(IContainer container)
        {
            container.Add(this);
        }

        public event ADXHostBeforeAction_EventHandler DocumentBeforeClose;
        public event ADXHostWindow_EventHandler WindowActivate;
        public event ADXHostWindow_EventHandler WindowDeactivate;

        internal void Hook(Application application)
        {
            app = application;
            app.DocumentBeforeClose += OnDocumentBeforeClose;
            app.WindowActivate += OnWindowActivate;
            app.WindowDeactivate += OnWindowDeactivate;
        }

        internal void Unhook()
        {
            if (app == null)
                return;
            app.DocumentBeforeClose -= OnDocumentBeforeClose;
            app.WindowActivate -= OnWindowActivate;
            app.WindowDeactivate -= OnWindowDeactivate;
            app = null;
        }

        void OnDocumentBeforeClose(Document doc, ref bool cancel)
        {
            DocumentBeforeClose?.Invoke(doc, new ADXHostBeforeActionEventArgs());
        }

        void OnWindowActivate(Document doc, Window window)
        {
            WindowActivate?.Invoke(this, doc, window);
        }

        void OnWindowDeactivate(Document doc, Window window)
        {
            WindowDeactivate?.Invoke(this, doc, window);
        }
    }
}
