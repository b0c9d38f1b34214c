/*
 * Each test runs against its own temporary SQLite file holding table T. xUnit builds a new
 * instance per test, so the constructor opens the file and creates T, and Dispose closes the
 * database and deletes the file. The tests check how failures show up, as a -1 or null result
 * together with GetError and Error, and how JSON records are merged into T.
 */
using System;
using System.BOI.Common;
using System.Data;
using System.IO;
using Xunit;

namespace ZalvaRel.Tests
{
    public class CDataBaseTests : IDisposable
    {
        /// <summary>
        /// GetTempFileName creates the empty file, which Open needs, as OpenNeedsAnExistingFile
        /// shows.
        /// </summary>
        readonly string path = Path.GetTempFileName();
        readonly CDataBase db = new CDataBase(CDataBase.DBType.SQLite);

        public CDataBaseTests()
        {
            Assert.True(db.Open(path, null, null, null, 0));
            db.Execute("create table T (ID integer primary key, Name text, Qty integer, Price real, Made datetime)");
        }

        public void Dispose()
        {
            db.Dispose();
            File.Delete(path);
        }

        DataTable Rows()
        {
            var dt = new DataTable();
            // GetData returns -1 on failure, so a broken query fails here instead of giving an
            // empty table.
            Assert.NotEqual(-1, db.GetData("select * from T order by ID", ref dt));
            return dt;
        }

        [Fact]
        public void OpenNeedsAnExistingFile()
        {
            var other = new CDataBase(CDataBase.DBType.SQLite);
            Assert.False(other.Open(path + ".missing", null, null, null, 0));
            Assert.False(other.Open("", null, null, null, 0));
            // A refused Open only returns false and leaves GetError unset.
            Assert.False(other.GetError);
        }

        [Fact]
        public void ExecuteAndExecuteScalarRecordFailures()
        {
            Assert.Equal(1, db.Execute("insert into T (ID, Name) values (1, 'a')"));
            Assert.Equal(1L, db.ExecuteScalar("select count(*) from T"));
            Assert.Equal(-1, db.Execute("insert into Missing values (1)"));
            Assert.True(db.GetError);
            Assert.Contains("Missing", db.Error.Message);
            // Clearing the error first lets the next asserts show that ExecuteScalar sets it again
            // on its own and returns null.
            db.ClearError();
            Assert.False(db.GetError);
            Assert.Null(db.ExecuteScalar("select * from Missing"));
            Assert.True(db.GetError);
        }

        [Fact]
        public void GetDataReadsAllOrAPage()
        {
            db.Execute("insert into T (ID, Name) values (4, 'a'), (9, 'b'), (12, 'c')");
            Assert.Equal(3, Rows().Rows.Count);
            var dt = new DataTable();
            // Start 1 and count 2 skip the first of the rows 4, 9 and 12 and read 9 and 12; the
            // result is the number of rows read.
            Assert.Equal(2, db.GetData("select ID from T order by ID", ref dt, 1, 2));
            Assert.Equal(new object[] { 9L, 12L }, new[] { dt.Rows[0][0], dt.Rows[1][0] });
            // GetNullIDs joins the first n IDs with commas: n = 2 gives 4,9 and n = 0 gives an
            // empty string.
            Assert.Equal("4,9", db.GetNullIDs("select ID from T order by ID", 2));
            Assert.Equal("", db.GetNullIDs("select ID from T", 0));
        }

        [Fact]
        public void UpdateDataWritesAChangedTableBack()
        {
            db.Execute("insert into T (ID, Name) values (1, 'a'), (2, 'b')");
            var dt = Rows();
            dt.Rows[0]["Name"] = "z";
            dt.Rows[1].Delete();
            dt.Rows.Add(3, "c");
            // Three rows change: ID 1 is renamed, ID 2 is deleted and ID 3 is added, so T ends
            // with IDs 1 and 3.
            Assert.Equal(3, db.UpdateData("select * from T", dt));
            Assert.Equal("1,3", db.GetNullIDs("select ID from T order by ID", 10));
            Assert.Equal("z", db.ExecuteScalar("select Name from T where ID = 1"));
        }

        [Fact]
        public void EndTransactionCommitsOrRollsBack()
        {
            db.BeginTransaction();
            db.Execute("insert into T (ID) values (1)");
            // Auto commits and returns true when no statement failed inside the transaction.
            Assert.True(db.EndTransaction(CDataBase.DBTranType.Auto));
            db.BeginTransaction();
            db.Execute("insert into T (ID) values (2)");
            db.Execute("insert into Missing values (1)");
            // The failed insert makes Auto roll back ID 2 and return false; the explicit RollBack
            // below returns true and drops ID 3, so only ID 1 survives.
            Assert.False(db.EndTransaction(CDataBase.DBTranType.Auto));
            db.BeginTransaction();
            db.Execute("insert into T (ID) values (3)");
            Assert.True(db.EndTransaction(CDataBase.DBTranType.RollBack));
            Assert.Equal("1", db.GetNullIDs("select ID from T", 10));
        }

        [Fact]
        public void DisposeRaisesOnClose()
        {
            object closed = null;
            db.OnClose += sender => closed = sender;
            db.Dispose();
            // The sender passed to OnClose is not null, and a disposed database answers Execute
            // with -1.
            Assert.NotNull(closed);
            Assert.Equal(-1, db.Execute("select 1"));
        }

        [Fact]
        public void FillJSONtoDataBaseUpdatesInsertsAndDeletes()
        {
            // ID 1 is in the JSON and is updated, ID 2 is not and is deleted, and ID 3 is new and
            // is inserted.
            db.Execute("insert into T (ID, Name, Qty) values (1, 'old', 1), (2, 'gone', 2)");
            var json = new JSON("{\"fields\": \"ID,Name,Qty,Price,Made\", \"data\": [" +
                "{\"ID\": 1, \"Name\": \" Box \", \"Qty\": 5, \"Price\": 1.5, \"Made\": \"2026-01-02 03:04:05\"}," +
                "{\"ID\": 3, \"Name\": \"Pen\"}]}");
            Assert.True(db.FillJSONtoDataBase(json, "T"));
            Assert.False(db.GetError);
            var dt = Rows();
            Assert.Equal(2, dt.Rows.Count);
            // The padded name comes back trimmed, Qty and Price as long and double, and the Made
            // text as a DateTime.
            Assert.Equal(new object[] { 1L, "Box", 5L, 1.5, new DateTime(2026, 1, 2, 3, 4, 5) }, dt.Rows[0].ItemArray);
            // Fields missing from a record become 0 in the numeric columns and DBNull in Made.
            Assert.Equal(new object[] { 3L, "Pen", 0L, 0.0, DBNull.Value }, dt.Rows[1].ItemArray);
        }

        [Fact]
        public void FillJSONtoDataBaseTwiceLeavesNoFinishedTransactionBehind()
        {
            const string text = "{\"fields\": \"ID,Name\", \"data\": [{\"ID\": 1, \"Name\": \"a\"}]}";
            Assert.True(db.FillJSONtoDataBase(new JSON(text), "T"));
            Assert.True(db.FillJSONtoDataBase(new JSON(text), "T"));
            Assert.False(db.GetError);
            var dt = Rows();
            dt.Rows[0]["Name"] = "b";
            // An update that returns 1 after two fills shows that the fills leave nothing open
            // that blocks a later write.
            Assert.Equal(1, db.UpdateData("select * from T", dt));
        }

        [Fact]
        public void SyncJSONtoDataBaseOnlyDeletes()
        {
            db.Execute("insert into T (ID, Name) values (1, 'a'), (2, 'b')");
            // Only rows absent from the JSON are touched: ID 1 is deleted, ID 2 keeps its name b,
            // and ID 5 is not inserted.
            Assert.True(db.SyncJSONtoDataBase(new JSON("{\"data\": [{\"ID\": 2, \"Name\": \"x\"}, {\"ID\": 5}]}"), "T"));
            var dt = Rows();
            Assert.Equal(1, dt.Rows.Count);
            Assert.Equal("b", dt.Rows[0]["Name"]);
        }

        [Fact]
        public void AMissingTableIsLoggedOrThrown()
        {
            // The log goes to ZalvaRel.log in the working directory; deleting it first means the
            // check sees only this run's entry.
            File.Delete("ZalvaRel.log");
            var json = new JSON("{\"fields\": \"ID\", \"data\": []}");
            Assert.False(db.FillJSONtoDataBase(json, "Missing"));
            Assert.Contains("Missing", File.ReadAllText("ZalvaRel.log"));
            // Assert.Throws needs the exact type, so Sync raises a plain Exception where Fill logs
            // and returns false.
            Assert.Throws<Exception>(() => db.SyncJSONtoDataBase(json, "Missing"));
        }
    }
}
