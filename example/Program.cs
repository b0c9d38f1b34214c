/*
 * Example of ZalvaRel.dll: makes a table of an existing SQLite file match the records of a JSON
 * file, prints the table, then calls a plug-in class of this program in a domain of its own.
 * Run under Mono: MONO_IOMAP=all mono example/bin/Example.exe DB TABLE JSONFILE
 */
using System;
using System.BOI.Common;
using System.Data;
using System.IO;

namespace Example
{
    /// <summary>
    /// The plug-in class that DLLDomain loads from this program's own assembly.
    /// </summary>
    public class Counter
    {
        public event Action<string> Said;

        public string Describe(int rows)
        {
            Said("counting in domain " + AppDomain.CurrentDomain.FriendlyName);
            return rows + " rows";
        }
    }

    public static class Program
    {
        public static void OnSaid(string text)
        {
            Console.WriteLine("Event: " + text);
        }

        public static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.WriteLine("Usage: Example.exe DB TABLE JSONFILE");
                return 2;
            }
            var db = new CDataBase(CDataBase.DBType.SQLite);
            if (!db.Open(args[0], null, null, null, 0))
            {
                Console.WriteLine("Cannot open " + args[0]);
                return 1;
            }
            db.OnClose += sender => Console.WriteLine("Closed " + args[0]);
            if (!db.FillJSONtoDataBase(new JSON(File.ReadAllText(args[2])), args[1]) || db.GetError)
            {
                Console.WriteLine("Error: " + db.Error?.Message);
                db.Dispose();
                return 1;
            }
            var dt = new DataTable();
            db.GetData("select * from " + args[1], ref dt);
            foreach (DataRow row in dt.Rows)
                Console.WriteLine(string.Join(" | ", row.ItemArray));
            Console.WriteLine("IDs: " + db.GetNullIDs("select ID from " + args[1], dt.Rows.Count));
            db.Dispose();

            var domain = new DLLDomain();
            domain.Load(Path.GetDirectoryName(typeof(Program).Assembly.Location), "Example.exe", "Example.Counter");
            domain.SetEvent("Said", typeof(Program), "OnSaid");
            Console.WriteLine("Plug-in: " + domain.InvokeFunc("Describe", dt.Rows.Count));
            domain.UnLoad();
            return 0;
        }
    }
}
