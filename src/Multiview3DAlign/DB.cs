/*
 * Defines the column layout of the results table and opens that table from a JSON file in the
 * settings folder. The layout is twelve summary columns followed by seven columns for each of the
 * fourteen views, 110 in all. The table is created once, when the class is first used, and Query
 * hands back that same instance.
 */
using System.Collections.Generic;
using LotusAPI.Data;

namespace WELDEFEN.App.Multiview3DAlign
{
    /// <summary>
    /// The results table: a row for each saved result, kept in the settings folder.
    /// </summary>
    public static class DB
    {
        public const int ViewCount = 14;

        public static string GetColNameFit(int i) => $"Fit{i}";
        public static string GetColNameX(int i) => $"X{i}";
        public static string GetColNameY(int i) => $"Y{i}";
        public static string GetColNameZ(int i) => $"Z{i}";
        public static string GetColNameRX(int i) => $"RX{i}";
        public static string GetColNameRY(int i) => $"RY{i}";
        public static string GetColNameRZ(int i) => $"RZ{i}";

        static IEnumerable<string> ColumnNames()
        {
            foreach (var name in new[] { "ID", "Date", "Model", "Result", "ResultDir", "Fit", "X", "Y", "Z", "RX", "RY", "RZ" })
                yield return name;
            // Per-view names are suffixed with the view index, so view 0 gives Fit0, X0 … RZ0 and
            // view 13 ends with RZ13.
            for (int i = 0; i < ViewCount; i++)
                foreach (var name in new[] { GetColNameFit(i), GetColNameX(i), GetColNameY(i), GetColNameZ(i), GetColNameRX(i), GetColNameRY(i), GetColNameRZ(i) })
                    yield return name;
        }

        /// <summary>
        /// The path is read from Global.SettingDir during static initialisation, so it must be set
        /// before DB is first touched.
        /// </summary>
        public static Table MyTable = new Table(Global.SettingDir + "/results.db.json", ColumnNames());

        public static Table Query => MyTable;
    }
}
