/*
 * Wraps one SQLite connection with a shared command and data adapter. On failure the methods
 * return -1, null or false and record the exception in Error and GetError instead of throwing.
 * Open must succeed before any query, and every query method reuses the same command, so each call
 * replaces its text and calls must not overlap. Statements run between BeginTransaction and
 * EndTransaction join the transaction, and any failure recorded meanwhile turns the end into a
 * rollback. The JSON methods build on these to make a local table match server records keyed by
 * ID; for DBType values other than SQLite the query methods return -1 or null without touching a
 * database.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Globalization;
using System.Data.Common;

namespace System.BOI.Common
{
    /// <summary>
    /// 表达简单常用的数据库操作。
    /// </summary>
    public class CDataBase
    {
        /// <summary>
        /// Selects which branch each method runs; only SQLite has code behind it, and the other
        /// values reach the default cases.
        /// </summary>
        public enum DBType
        {
            None,
            MSSQL,
            Access,
            Excel,
            Oracle,
            DB2,
            MySQL,
            DBF,
            OLEDB,
            ODBC,
            SQLite,
            Berkeley_DB
        }
        /// <summary>
        /// Auto commits unless an error was recorded since BeginTransaction; RollBack always rolls
        /// back.
        /// </summary>
        public enum DBTranType
        {
            Auto,
            RollBack         
        }

        /// <summary>
        /// Set by any failed operation and kept until ClearError or BeginTransaction resets it;
        /// EndTransaction reads it to choose between commit and rollback.
        /// </summary>
        private bool bError;
        /// <summary>
        /// Last exception caught; ClearError leaves it in place, so it may describe an older
        /// failure while GetError is false.
        /// </summary>
        private Exception error;
        private DBType type;

        #region 成员变量
        /// <summary>
        /// Created by Open(connstr) and nulled by Dispose; the query methods test it to decide
        /// whether to return their failure value at once.
        /// </summary>
        private SQLiteConnection sqlite_conn;
        private SQLiteDataAdapter sqlite_sda;
        /// <summary>
        /// The one command shared by Execute, ExecuteScalar and ExecuteWithParameters, and, as the
        /// adapter's SelectCommand, by both GetData overloads and UpdateData.
        /// </summary>
        private SQLiteCommand sqlite_cmd;
        /// <summary>
        /// Set by BeginTransaction and finished by EndTransaction through the shared command.
        /// </summary>
        private SQLiteTransaction sqlite_tran;
                
        #endregion

        #region 成员函数
        #region 构造函数和析构函数

        /// <summary>
        /// 构造函数，指定数据库类型
        /// </summary>
        /// <param name="type">数据库类型</param>
        public CDataBase(DBType type)
        {
            // bError starts false, and no connection exists until Open is called.
            this.type = type;
            bError = false;
        }
        ~CDataBase()
        {
        }
        #endregion
        #region 属性 成员

        public string Name { get; set; }

        /// <summary>
        /// 设置数据库类型
        /// </summary>
        public DBType Type
        {
            // Write-only; changing it after Open leaves the SQLite objects open and only changes
            // which branch later calls take.
            set { type = value; }
        }

        /// <summary>
        /// 上一次数据库操作的异常
        /// </summary>
        public Exception Error
        {
            get { return error; }
        }

        /// <summary>
        /// 当前数据库操作是否抛出异常
        /// </summary>
        public bool GetError
        {
            get { return bError; }
        }

        /// <summary>
        /// 清除异常
        /// </summary>
        public void ClearError()
        {
            bError = false;
        }
        #endregion

        #region 释放数据库连接
        /// <summary>
        /// 释放数据库连接
        /// </summary>
        public void Dispose()
        {
            // Releases command, adapter and connection in that order and nulls each field, so a
            // second call does nothing and later queries return their failure value because the
            // connection is null.
            switch (type)
            {
                case DBType.SQLite:
                    if (sqlite_cmd != null)
                    {
                        sqlite_cmd.Dispose();
                        sqlite_cmd = null;
                    }
                    
                    if (sqlite_sda != null)
                    {
                        sqlite_sda.Dispose();
                        sqlite_sda = null;
                    }
                    
                    if (sqlite_conn != null)
                    {
                        // Closing raises StateChange, which reaches OnClose subscribers before the
                        // connection is disposed.
                        sqlite_conn.Close();
                        sqlite_conn.Dispose();
                        sqlite_conn = null;
                    }
                    
                    break;
            }
        }
        #endregion

        #region 打开数据库
        /// <summary>
        /// 打开数据库
        /// </summary>
        /// <param name="location">数据库位置，access和excel使用</param>
        /// <param name="dbname">数据库名称，mssql使用</param>
        /// <param name="user">用户账户</param>
        /// <param name="pass">账户密码</param>
        /// <returns>打开成功返回true，否则false</returns>
        public bool Open(string location, string dbname, string user, string pass, int timeout)
        {
            string connstr = "";
            // A null location fails for every database type.
            if (location == null) return false;
            
            switch (type)
            {
                case DBType.SQLite:
                    // For SQLite the location is a file path that must already exist; an empty or
                    // missing path returns false without recording an error. For other types the
                    // connection string stays empty and is passed on as it is.
                    if (location.Length == 0) return false;
                    if (!File.Exists(location)) 
                        return false;
                    connstr = "Data Source=" + location;
                    break;
            }   
            return Open(connstr);
        }

        //连接状态发生更改
        void sqlite_conn_StateChange(object sender, StateChangeEventArgs e)
        {
            // Subscribers are called only when the new state is Closed, for example from Dispose;
            // the handler is attached after opening, so the opening transition never reaches it.
            if (onClose != null)
                if (e.CurrentState == ConnectionState.Closed) 
                    onClose(sender);
        }

        //关闭事件
        public delegate void OnCloseEventHandler(object sender);
        /// <summary>
        /// Backing delegate for OnClose, read without a lock when the event is raised.
        /// </summary>
        private OnCloseEventHandler onClose;
        public event OnCloseEventHandler OnClose
        {
            // Adds without a lock: it combines against a snapshot of onClose and retries with
            // CompareExchange until no other thread replaced onClose in between, so concurrent
            // subscriptions are not lost.
            add
            {
                OnCloseEventHandler v = onClose;
                OnCloseEventHandler c;
                do
                {
                    c = v;
                    var n=(OnCloseEventHandler)Delegate.Combine(c, value);
                    v = System.Threading.Interlocked.CompareExchange(ref onClose, n, c);
                } while (v != c);
            }
            // Same retry loop for removal; removing a handler that was never added leaves onClose
            // unchanged.
            remove
            {
                OnCloseEventHandler v = onClose;
                OnCloseEventHandler c;
                do
                {
                    c = v;
                    var n = (OnCloseEventHandler)Delegate.Remove(c, value);
                    v = System.Threading.Interlocked.CompareExchange(ref onClose, n, c);
                } while (v != c);
            }
        }


        /// <summary>
        /// Returns true for non-SQLite types without opening anything. For SQLite it opens the
        /// connection, hooks StateChange, and builds the command and adapter on it; any exception
        /// is recorded and false returned.
        /// </summary>
        public bool Open(string connstr)
        {
            switch (type)
            {
                case DBType.SQLite:
                    try
                    {
                        sqlite_conn = new SQLiteConnection(connstr);
                        sqlite_conn.Open();
                        sqlite_conn.StateChange+=new StateChangeEventHandler(sqlite_conn_StateChange);
                        sqlite_cmd = new SQLiteCommand(sqlite_conn);                
                        sqlite_sda = new SQLiteDataAdapter();
                        // The adapter reads through the shared command, so GetData and UpdateData
                        // overwrite its text just as Execute does.
                        sqlite_sda.SelectCommand = sqlite_cmd;             
                    }
                    catch (Exception e)
                    {
                        bError = true;
                        error = e;
                        return false;
                    }
                    break;
            }
            return true;
        }
        #endregion

        #region 执行SQL语句
        /// <summary>
        /// 执行sql语句
        /// </summary>
        /// <param name="sql">sql语句</param>
        /// <returns>成功时返回影响的行数，失败时返回-1</returns>
        public int Execute(string sql)
        {
            // Null or empty SQL returns -1 without recording an error, so -1 alone does not mean
            // Error was set.
            if (sql == null || sql.Length == 0) return -1;
            int res = 0;
            switch (type)
            {
                case DBType.SQLite:
                    try
                    {
                        if (sqlite_conn == null)
                            return -1;
                        sqlite_cmd.CommandText = sql;
                        // Returns the affected row count; a failure returns -1 and records the
                        // exception.
                        res = sqlite_cmd.ExecuteNonQuery();
                    }
                    catch (Exception e)
                    {
                        bError = true;
                        error = e;
                        res = -1;
                    }
                    break;
                default:
                    return -1;
            }
            return res;
        }

        
        /// <summary>
        /// 执行sql语句，只返回第一行第一列
        /// </summary>
        /// <param name="sql">sql语句</param>
        /// <returns>返回object</returns>
        public object ExecuteScalar(string sql)
        {
            object obj;

            switch (type)
            {
                case DBType.SQLite:
                    // Null comes back when the connection is not open, when the query throws, or
                    // when it yields no rows, so callers check GetError to tell these apart.
                    if (sqlite_conn == null) return null;
                    try
                    {
                        sqlite_cmd.CommandText = sql;
                        obj = sqlite_cmd.ExecuteScalar();
                    }
                    catch (Exception e)
                    {
                        bError = true;
                        error = e;
                        obj = null;
                    }
                    break;
                default:
                    return null;
            }
            return obj;
        }
        #endregion

        #region 使用数据表操作数据库
        /// <summary>
        /// 执行查询，数据存储到表
        /// </summary>
        /// <param name="sql">sql语句</param>
        /// <param name="dt">表</param>
        /// <returns></returns>
        public int GetData(string sql, ref DataTable dt)
        {
            int res = 0;
            switch (type)
            {
                case DBType.SQLite:
                    if (sqlite_conn == null) return -1;
                    try
                    {
                        sqlite_sda.SelectCommand.CommandText = sql;
                        // Rows are cleared but existing columns kept, so Fill adds matching rows
                        // to a reused table and appends any new columns; the result is the number
                        // of rows added. A null dt throws inside the try and is reported as -1.
                        dt.Rows.Clear();
                        res = sqlite_sda.Fill(dt);                        
                    }
                    catch (Exception e)
                    {
                        bError = true;
                        error = e;
                        res = -1;
                    }
                    break;
                default:
                    return -1;
            }
            return res;
        }

        /// <summary>
        /// 指定范围内执行查询
        /// </summary>
        /// <param name="sql">sql语句</param>
        /// <param name="dt">表</param>
        /// <param name="start">记录开始</param>
        /// <param name="count">记录数量</param>
        /// <returns></returns>
        public int GetData(string sql, ref DataTable dt, int start, int count)
        {
            int res;
            switch (type)
            {
                case DBType.SQLite:
                    if (sqlite_conn == null) return -1;
                    try
                    {
                        sqlite_sda.SelectCommand.CommandText = sql;
                        // Both columns and rows are cleared so the table takes the new query's
                        // shape. Fill skips the first start records and adds at most count, e.g.
                        // start 20 and count 10 give records 21 to 30.
                        dt.Columns.Clear();
                        dt.Clear();
                        res = sqlite_sda.Fill(start, count, dt);
                    }
                    catch (Exception e)
                    {
                        bError = true;
                        error = e;
                        res = -1;
                    }
                    break;
                default:
                    return -1;
            }
            return res;
        }
                
        /// <summary>
        /// 更新查询数据到数据库
        /// </summary>
        /// <param name="sql">同步语句</param>
        /// <param name="dt">数据</param>
        /// <returns></returns>
        public int UpdateData(string sql, DataTable dt)
        {
            int res;
            switch (type)
            {
                case DBType.SQLite:
                    if (sqlite_conn == null) return -1;
                    try
                    {
                        // The builder attaches itself to the adapter and, when Update runs,
                        // derives insert, update and delete commands from the select text set on
                        // the next line; that query must return a primary key or unique column for
                        // updates and deletes.
                        new SQLiteCommandBuilder(sqlite_sda);
                        sqlite_sda.SelectCommand.CommandText = sql;
                        // Applies the pending row states of dt (added, modified, deleted) and
                        // returns the number of rows affected.
                        res = sqlite_sda.Update(dt);
                    }
                    catch (Exception e)
                    {
                        bError = true;
                        error = e;
                        res = -1;
                    }
                    break;
                default:
                    return -1;
            }
            return res;
        }

        #endregion

        #region 事务处理
        /// <summary>
        /// 开始事务，类似线程死锁，修改操作不开启新线程
        /// </summary>
        public void BeginTransaction()
        {
            try
            {
                // Clearing the flag first makes EndTransaction roll back only for failures after
                // this point, not for ones left over from earlier calls.
                bError = false;
                switch (type)
                {
                    case DBType.SQLite:
                        sqlite_tran=sqlite_conn.BeginTransaction();
                        // Binding the transaction to the shared command puts every later statement
                        // on it, including the adapter's, inside the transaction. A missing
                        // connection throws here and is recorded rather than thrown.
                        sqlite_cmd.Transaction = sqlite_tran;                        
                        break;
                }
            }
            catch (Exception e)
            {
                bError = true;
                error = e;
            }
        }

        /// <summary>
        /// 完成事务，提交事务
        /// </summary>
        /// <returns></returns>
        public bool EndTransaction(DBTranType trantype)
        {
            try
            {
                switch (type)
                {
                    case DBType.SQLite:
                        // With no transaction started, nothing happens and true is returned.
                        if (sqlite_tran == null) return true;
                        // Any failure recorded since BeginTransaction forces a rollback even when
                        // Auto was requested.
                        if (this.bError || trantype == DBTranType.RollBack)                            
                            sqlite_tran.Rollback();
                        else
                            sqlite_tran.Commit();
                        // The finished transaction is dropped, so later statements and a second
                        // EndTransaction run without it.
                        sqlite_tran = null;
                        sqlite_cmd.Transaction = null;
                        break;
                }               
            }
            catch (Exception e)
            {
                bError = true;
                error = e;
                return false;
            }
            // False after an error-driven rollback; true after a commit or after a rollback
            // requested with RollBack.
            return !bError;
        }
        #endregion

        #region CDataBase无关接口
        /// <summary>
        /// 将从平台服务器获取的数据更新到本地数据库
        /// </summary>
        /// <param name="json"></param>
        /// <param name="tabname"></param>
        /// <returns></returns>
        public bool FillJSONtoDataBase(JSON json, string tabname)
        {   
            // Expects c_hs to hold "data", a List<Object> of Hashtable records keyed by column
            // name, and "fields", a comma-separated list of column names; without both keys
            // nothing changes.
            if (!json.c_hs.ContainsKey("data") || !json.c_hs.ContainsKey("fields"))
                return false;

            List<Object> data = (List<Object>)json.c_hs["data"];
            DataTable dt = new DataTable();
            var fields = json.c_hs["fields"].ToString().Split(new[] { ',' });
            // The whole local table is read first; its rows drive the update and delete pass, and
            // its column types decide how each value is written.
            if (this.GetData("select * from " + tabname, ref dt) == -1)
            {                
                CommonFunction.Log("ZalvaRel.log", "本地数据库" + tabname + "访问失败:" + this.Error?.Message);
                return false;
            }
            // Only an initially empty table gets a transaction, so a first full load is inserted
            // as one batch; otherwise each statement runs on its own.
            if (dt.Rows.Count == 0)
                this.BeginTransaction();

            string str = "";
            Hashtable ht;
            DateTime time;
            // Columns named in fields are marked through their Caption, and every unmarked column
            // is then removed, so only server-listed columns take part in updates and inserts.
            // Listed names without a local column are ignored. The reverse loop keeps indexes
            // valid while removing.
            foreach (var item in fields)
            {
                var col = dt.Columns.IndexOf(item);
                if (col > -1) dt.Columns[col].Caption = ".NULL.";
            }
            for (var i = dt.Columns.Count - 1; i >= 0; i--)
            {
                if (dt.Columns[i].Caption != ".NULL.")
                    dt.Columns.RemoveAt(i);
            }
            for (var i = 0; i < dt.Rows.Count; i++)
            {
                // Each local row is matched to a server record by ID with a linear scan; IDs that
                // do not parse compare as 0.
                Int64 id = ConvertToInt64(dt.Rows[i]["ID"]);
                var j = 0;
                for (; j < data.Count; j++)
                {
                    if (ConvertToInt64(((Hashtable)data[j])["ID"]) == id) break;
                }
                if (j < data.Count)
                {
                    ht = (Hashtable)data[j];
                    var updateValues = new List<object>();
                    // Example: with columns ID, Name (string) and Qty (int) and the record {ID
                    // 7, Name " Box ", Qty "5"}, this builds "update T set Name=@p0,Qty=5
                    // where id=7" with @p0 bound to "Box". Column order follows dt.
                    str = "update " + tabname + " set ";
                    foreach (DataColumn dc in dt.Columns)
                    {                            
                        if (dc.ColumnName != "ID")
                        {
                            str += dc.ColumnName + "=";                                
                            // Numeric columns take the server text as a literal when it parses
                            // as a finite invariant-culture number, and 0 when it is missing,
                            // empty or not a number.
                            if (dc.DataType == typeof(int) ||
                                dc.DataType == typeof(long) ||
                                dc.DataType == typeof(decimal) ||
                                dc.DataType == typeof(double) ||
                                dc.DataType == typeof(float) ||
                                dc.DataType == typeof(short))
                            {
                                if (ht[dc.ColumnName] != null && ht[dc.ColumnName].ToString().Length > 0)

                                    str += SQLNumber(ht[dc.ColumnName]) + ",";
                                else
                                    str += "0,";
                            }
                            else if (dc.DataType == typeof(DateTime))
                            {
                                // Date columns are written as quoted yyyy-MM-dd HH:mm:ss text
                                // when the value parses in the current culture, and as null
                                // otherwise.
                                if (ht[dc.ColumnName] != null)
                                    if (DateTime.TryParse(ht[dc.ColumnName].ToString(), out time))
                                        str += "'" + Convert.ToDateTime(ht[dc.ColumnName]).ToString("yyyy-MM-dd HH:mm:ss") + "',";
                                    else
                                        str += "null,";
                                else
                                    str += "null,";
                            }
                            else if (ht[dc.ColumnName] != null)
                            {
                                // Every other column type goes in as a numbered parameter
                                // holding the trimmed string, so the text never becomes part
                                // of the SQL; the numbering follows the order of updateValues
                                // because ExecuteWithParameters names the parameters the same
                                // way.
                                str += "@p" + updateValues.Count + ",";
                                updateValues.Add(ht[dc.ColumnName].ToString().Trim());
                            }
                            else
                                str += "null,";
                        }
                    }
                    if (str.Length > 0)
                        str = str.Remove(str.Length - 1);
                    str += " where id=" + id.ToString();
                    //执行更新操作
                    this.ExecuteWithParameters(str, updateValues);
                    // Removing the matched record leaves in data only records with no local row,
                    // which the insert pass adds. A second local row with the same ID then finds
                    // no match and goes to the delete branch.
                    data.Remove(data[j]);
                    continue;
                }
                else
                {
                    // Local rows missing from the server are deleted, except those whose ID is 0
                    // or below or does not parse.
                    if (id > 0)
                    {
                        str = "delete from " + tabname + " where id=" + id.ToString();
                        this.Execute(str);
                    }
                    continue;
                }
            }

            //插入新增的记录
            for (var i = 0; i < data.Count; i++)
            {
                // Example: with integer columns ID and Qty and a string column Name, the record
                // {ID 9, Name "Pen"} builds "insert into T (ID,Name,Qty) values (9,@p0,0)" with
                // @p0 bound to "Pen".
                ht = (Hashtable)data[i];
                var insertValues = new List<object>();
                str = "insert into " + tabname + " (";
                foreach (DataColumn dc in dt.Columns)
                {
                    str += dc.ColumnName + ",";
                }                
                // Removes the trailing comma; the column list is the same filtered set used for
                // updates, so ID is written here too.
                str = str.Remove(str.Length - 1);
                str += ") values (";
                foreach (DataColumn dc in dt.Columns)
                {
                    if (dc.DataType == typeof(int) ||
                        dc.DataType == typeof(long) ||
                        dc.DataType == typeof(decimal) ||
                        dc.DataType == typeof(double) ||
                        dc.DataType == typeof(float) ||
                        dc.DataType == typeof(short))
                    {

                        if (ht[dc.ColumnName] != null && ht[dc.ColumnName].ToString().Length > 0)
                            str += SQLNumber(ht[dc.ColumnName]) + ",";
                        else
                            str += "0,";
                    }
                    else if (dc.DataType == typeof(DateTime))
                    {
                        if (ht[dc.ColumnName] != null)
                            if (DateTime.TryParse(ht[dc.ColumnName].ToString(), out time))
                                str += "'" + Convert.ToDateTime(ht[dc.ColumnName]).ToString("yyyy-MM-dd HH:mm:ss") + "',";
                            else
                                str += "null,";
                        else
                            str += "null,";
                    }
                    else if (ht[dc.ColumnName] != null)
                    {
                        str += "@p" + insertValues.Count + ",";
                        insertValues.Add(ht[dc.ColumnName].ToString().Trim());
                    }
                    else 
                        str += "null,";
                }
                str = str.Remove(str.Length - 1);
                str += ")";
                this.ExecuteWithParameters(str, insertValues);
            }
            // The method returns true whenever the local table could be read; failed statements
            // show up only through GetError and Error.
            this.EndTransaction(DBTranType.Auto);
            return true;
        }

        /// <summary>
        /// 删除本地数据库中的多余记录
        /// </summary>
        /// <param name="json"></param>
        /// <param name="tabname"></param>
        /// <returns></returns>
        public bool SyncJSONtoDataBase(JSON json, string tabname)
        {
            // Only removes local rows whose ID no server record carries; it neither updates nor
            // inserts, and a failed read throws instead of returning false.
            if (!json.c_hs.ContainsKey("data"))
                return false;

            List<Object> data = (List<Object>)json.c_hs["data"];
            DataTable dt = new DataTable();            
            if (this.GetData("select * from " + tabname, ref dt) == -1)
                    throw new Exception("本地数据库" + tabname + "访问失败:" + this.Error?.Message);
            string str = "";
            for (var i = 0; i < dt.Rows.Count; i++)
            {
                var id =ConvertToInt64(dt.Rows[i]["ID"]);
                var j = 0;
                for (; j < data.Count; j++)
                {
                    if (ConvertToInt64(((Hashtable)data[j])["ID"]) == id) break;
                }
                if (j >= data.Count)
                {
                    // Each delete runs on its own, outside any transaction started here, and a
                    // failure is only recorded in Error.
                    str = "delete from " + tabname + " where ID=" + id;
                    this.Execute(str);
                }
            }
            return true;
        }
        


        /// <summary>
        /// 获取需要删除的记录的ID列表
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public string GetNullIDs(string sql, int maxcount)
        {
            // Runs sql, which must return an ID column, and joins the first maxcount IDs with
            // commas. For example, IDs 4, 9 and 12 with maxcount 2 give "4,9", while no rows or a
            // maxcount of 0 give an empty string. A failed query throws with the SQL in the
            // message.
            DataTable dt = new DataTable();
            if (this.GetData(sql, ref dt) == -1)
                throw new Exception("获取差异数据时，执行脚本失败\n" + this.Error?.Message + "\n" + sql);
            string ids = "";
            long count = 0;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                if (count >= maxcount) break;
                ids +=  dt.Rows[i]["ID"].ToString()+ ",";
                count++;
            }
            if (ids.Length > 0)
                ids = ids.Remove(ids.Length - 1);
            return ids;
        }
        #endregion

        #region Helper
        /// <summary>
        /// Returns 0 for null or for text that is not a whole number, e.g. "12" gives 12 but "1.5"
        /// and "" give 0, so an unparsable ID looks the same as ID 0.
        /// </summary>
        public long ConvertToInt64(object obj)
        {
            if (obj == null) return 0;
            long res;
            if (Int64.TryParse(obj.ToString(), out res))
                return res;
            return 0;
        }

        /// <summary>
        /// Checks for a finite number in invariant culture, allowing sign, decimal point, exponent
        /// and surrounding spaces, then returns the trimmed original text rather than the parsed
        /// double. For example, " 3.5 " gives "3.5" and "1e3" stays "1e3", while "1,000", "NaN" and
        /// null give "0".
        /// </summary>
        private string SQLNumber(object obj)
        {
            double num;
            if (obj != null && double.TryParse(obj.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out num)
                && !double.IsNaN(num) && !double.IsInfinity(num))
                return obj.ToString().Trim();
            return "0";
        }

        private int ExecuteWithParameters(string sql, List<object> values)
        {
            if (type != DBType.SQLite || sqlite_conn == null) return -1;
            try
            {
                sqlite_cmd.CommandText = sql;
                sqlite_cmd.Parameters.Clear();
                for (var k = 0; k < values.Count; k++)
                {
                    DbParameter p = sqlite_cmd.CreateParameter();
                    p.ParameterName = "@p" + k;
                    p.Value = values[k];
                    sqlite_cmd.Parameters.Add(p);
                }
                return sqlite_cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                bError = true;
                error = e;
                return -1;
            }
            finally
            {
                // Parameters are cleared even after a failure, so later calls on the shared
                // command do not carry them.
                sqlite_cmd.Parameters.Clear();
            }
        }
        #endregion

        #endregion
    }
}
