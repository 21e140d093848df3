using Abeo.Controls;
using LotusAPI;

namespace WELDEFEN.App.Multiview3DAlign
{
    public static class Utils
    {
        /// <summary>
        /// Connects the scanner of that signature in the scanner settings file with the profile; null when the file names no such scanner.
        /// </summary>
        public static AbeoScan ConnectScanner(Json file, string signature, string profile)
        {
            if (file == null || !file.Contains(signature))
            {
                Logger.Error($"Scanner '{signature}' is not in the scanner setting file.");
                return null;
            }
            var scanner = new AbeoScan();
            scanner.Connect(file[signature], profile);
            Logger.Info($"Scanner '{signature}' connected with profile '{profile}'.");
            return scanner;
        }
    }
}
