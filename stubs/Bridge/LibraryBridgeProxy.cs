// Stand-in for the bridge library's precedent library and logger (TALDARENOfficeBridgeLibrary), done
// on the store: settings.txt's library.precedent names the precedent in library/.
using System;
using System.IO;

namespace TALDARENOfficeBridgeLibrary
{
    public class LibraryBridgeProxy
    {
        /// <summary>Puts the precedent where marker stands in the saved file; false when it cannot.</summary>
        public bool InsertFromLibrary(string filePath, string marker)
        {
            if (!Store.Running)
                return false;
            var precedent = Store.Read("settings.txt").Get("library.precedent");
            if (precedent == string.Empty || !File.Exists(Store.PathOf("library", precedent)))
                return false;
            var text = File.ReadAllText(filePath);
            if (!text.Contains(marker))
                return false;
            File.WriteAllText(filePath, text.Replace(marker, File.ReadAllText(Store.PathOf("library", precedent))));
            return true;
        }
    }
}

namespace TALDARENOfficeBridgeLibrary.AddInLogger
{
    public static class Logger
    {
        public static void Error(Exception ex)
        {
            Console.Error.WriteLine(ex);
        }
    }
}
