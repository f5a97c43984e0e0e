// The example host: Word's part and no more. It starts the Word stand-in, loads the add-ins registered
// with Word into it and drives both with typed commands, one a line (README.md lists them). It ends
// when Word quits. --register PATH / --unregister PATH do the registering tool's part.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using AddinExpress.MSO;
using Microsoft.Office.Interop.Word;
using Microsoft.Win32;

namespace WordHost
{
    /// <summary>
    /// Runs in one of two modes chosen by the arguments. Registration ends at once. A session runs
    /// its command loop until Word's Running turns false or input ends, then disconnects each
    /// loaded module.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            // Registration needs exactly two arguments with --register or --unregister first; any
            // other arguments, including a mistyped flag, start a Word session instead.
            if (args.Length == 2 && (args[0] == "--register" || args[0] == "--unregister"))
            {
                // The attribute type decides which static methods Register invokes: those marked
                // ComRegisterFunction for --register, ComUnregisterFunction otherwise.
                Register(args[1], args[0] == "--register" ? typeof(ComRegisterFunctionAttribute) : typeof(ComUnregisterFunctionAttribute));
                return;
            }
            var word = new Application();
            // Add-ins connect to this one Application before any command runs, so their event
            // hooks see every document opened afterwards.
            var modules = LoadAddins(word);
            Console.WriteLine("Word is running. Commands: open PATH, new, type TEXT, save, saveas PATH, prop NAME VALUE, title TEXT,");
            Console.WriteLine("activate N, close, cost yes|no, click N, call METHOD [ARGS], show, quit");
            string line;
            // Running is checked before each read, so after quit the loop ends without reading
            // again; end of input (null) also ends it, but Word is not quit then.
            while (word.Running && (line = Console.ReadLine()) != null)
            {
                // Splits at the first space only, so 'saveas C:\a b.txt' gives command 'saveas'
                // and rest 'C:\a b.txt', keeping spaces in paths and text; an empty line gives the
                // single word "", which Run ignores.
                var words = line.Trim().Split(new[] { ' ' }, 2);
                try
                {
                    Run(word, modules, words[0], words.Length > 1 ? words[1] : string.Empty);
                }
                catch (Exception ex)
                {
                    // Errors are printed and the loop goes on; Invoke wraps a called method's
                    // exception in TargetInvocationException, so one level of inner exception is
                    // unwrapped to show its message.
                    Console.WriteLine("error: " + (ex.InnerException ?? ex).Message);
                }
            }
            // Disconnecting unhooks each module's Word event handlers; this runs whether the loop
            // ended by quit or by end of input.
            modules.ForEach(m => m.OnDisconnection());
        }

        /// <summary>The registering tool's part: calls the assembly's register or unregister functions.</summary>
        static void Register(string path, Type function)
        {
            // Scans every type's public and non-public static methods for the attribute, not
            // counting inherited ones, and calls each match with its declaring type; a marked
            // method whose parameters don't fit makes Invoke throw, which nothing here catches.
            foreach (var type in Assembly.LoadFrom(path).GetTypes())
                foreach (var method in type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).Where(m => m.IsDefined(function, false)))
                {
                    method.Invoke(null, new object[] { type });
                    Console.WriteLine((function == typeof(ComRegisterFunctionAttribute) ? "Registered " : "Unregistered ") + type.FullName);
                }
        }

        /// <summary>Loads and connects every add-in registered with Word with LoadBehavior 3, as Word does at start.</summary>
        static List<ADXAddinModule> LoadAddins(Application word)
        {
            var modules = new List<ADXAddinModule>();
            // The add-ins key constant ends in a backslash, so it is trimmed before opening; a
            // root without the key yields no names rather than an error.
            foreach (var root in new[] { Registry.CurrentUser, Registry.LocalMachine })
                using (var addins = root.OpenSubKey(ADXAddinModule.WordAddinsKey.TrimEnd('\\')))
                    foreach (var name in addins == null ? new string[0] : addins.GetSubKeyNames())
                        using (var key = addins.OpenSubKey(name))
                        {
                            // Only a boxed int 3 passes, because 3.Equals compares with an Int32:
                            // a missing value (null) or a string "3" is skipped. ADXRegister
                            // writes the value as a DWord, which the registry returns as int.
                            if (!3.Equals(key.GetValue("LoadBehavior")))
                                continue;
                            // Assembly and Type are the values ADXRegister writes; a type not
                            // found gives null, and CreateInstance then throws.
                            var type = Assembly.LoadFrom((string)key.GetValue("Assembly")).GetType((string)key.GetValue("Type"));
                            var module = (ADXAddinModule)Activator.CreateInstance(type);
                            // Each module is connected before the next add-in loads, so it is
                            // already hooked to Word's events and has raised AddinStartupComplete
                            // by then.
                            module.OnConnection(word);
                            modules.Add(module);
                            Console.WriteLine("Loaded add-in " + key.GetValue("FriendlyName"));
                        }
            return modules;
        }

        static void Run(Application word, List<ADXAddinModule> modules, string command, string rest)
        {
            var doc = word.ActiveDocument;
            // Rebuilt for every command in module order; click N and show both number this list
            // from 1.
            var controls = modules.SelectMany(m => m.GetContainer().Components.OfType<ADXControl>()).ToList();
            // Used only by prop: 'prop Client Acme Ltd' gives name 'Client' and value 'Acme Ltd'.
            var args = rest.Split(new[] { ' ' }, 2);
            object missing = Type.Missing;
            switch (command)
            {
                // Type.Missing fills each of the fifteen optional arguments after the file name.
                case "open": word.Documents.Open(rest, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing); break;
                case "new": word.Documents.Add(); break;
                case "type": word.Selection.TypeText(rest); break;
                case "save": doc.Save(); break;
                case "saveas": doc.SaveAs(rest); break;
                case "prop": doc.CustomDocumentProperties.Add(args[0], args.Length > 1 ? args[1] : string.Empty); break;
                case "title": doc.BuiltInDocumentProperties["Title"].Value = rest; break;
                // 1-based over the Documents order: 'activate 2' takes ElementAt(1); a number out
                // of range throws, and Main reports it.
                case "activate": word.Documents.ElementAt(int.Parse(rest) - 1).Activate(); break;
                case "close": doc.Close(WdSaveOptions.wdDoNotSaveChanges); break;
                // Single requires exactly one combo box across all loaded add-ins; none or more
                // than one throws.
                case "cost": controls.OfType<ADXRibbonComboBox>().Single().Text = rest; break;
                case "click": controls[int.Parse(rest) - 1].PerformClick(); break;
                // The rest is split at every space, so arguments to call cannot contain spaces.
                case "call": Call(modules, rest.Split(' ')); break;
                case "show": Show(word, controls); break;
                case "quit": word.Quit(missing, missing, missing); break;
                case "": break;
                default: Console.WriteLine("unknown command: " + command); break;
            }
        }

        /// <summary>A public method of an add-in's module, as a COM caller reaches it.</summary>
        static void Call(List<ADXAddinModule> modules, string[] args)
        {
            // Picks the first module with any public method of that name, then that module's first
            // overload whose parameter count equals the words after the name. If no overload has
            // that count, First throws. Each word goes through Convert.ChangeType to its
            // parameter's type, so 'call M 5' passes 5 as an int when M's one parameter is int.
            var module = modules.First(m => m.GetType().GetMethods().Any(x => x.Name == args[0]));
            var method = module.GetType().GetMethods().First(m => m.Name == args[0] && m.GetParameters().Length == args.Length - 1);
            method.Invoke(module, method.GetParameters().Select((p, i) => Convert.ChangeType(args[i + 1], p.ParameterType)).ToArray());
        }

        /// <summary>
        /// Documents are listed in Documents order, with * on the active one, followed by the
        /// active document's whole text. Controls follow, numbered as click expects.
        /// </summary>
        static void Show(Application word, List<ADXControl> controls)
        {
            var n = 0;
            foreach (var document in word.Documents)
                Console.WriteLine("document {0}{1} {2}{3}", ++n, document == word.ActiveDocument ? "*" : " ", document.FullName, document.ReadOnly ? " (read-only)" : string.Empty);
            if (word.ActiveDocument != null)
                Console.WriteLine("text: " + word.ActiveDocument.Content.Text);
            n = 0;
            foreach (var control in controls)
                Console.WriteLine("control {0}: {1} \"{2}\" {3}, {4}{5}", ++n, control.GetType().Name, control.Caption,
                    control.Enabled ? "enabled" : "disabled", control.Visible ? "visible" : "hidden",
                    control is ADXRibbonComboBox ? ", text \"" + ((ADXRibbonComboBox)control).Text + "\"" : string.Empty);
        }
    }
}
