using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using System.Data;
namespace Sqlite
{
    public class SqliteCore
    {
        /// <summary>
        /// SqliteCore是用于工具软件的Sqlite数据库操作类,具有简单,轻量,操作可控性强等特点。
        /// </summary>
        /// <summary>
        /// SQLiteConnection，用于数据库链接。
        /// </summary>
        SQLiteConnection _SqlConn { get; set; }

        /// <summary>
        /// _dataSource对应_SqlConn.DataSource，此参数仅用于构造。
        /// </summary>
        string _dataSource;


        ///<summary>
        ///线程写锁，以让常量模式写锁更加容易
        ///</summary>
        readonly System.Threading.ReaderWriterLockSlim rwlCache = new System.Threading.ReaderWriterLockSlim(System.Threading.LockRecursionPolicy.SupportsRecursion);


        /// <summary>
        /// 数据源路径
        /// </summary>
        public string DataSource
        {
            // Changing the path takes effect when ResetDataBass opens a new connection; the open
            // connection keeps its file until then.
            set { _dataSource = value; }
            get { return _dataSource; }
        }

        /// <summary>
        /// 连接数据库，用于unity，winform，控制台，
        /// </summary>
        /// <returns></returns>
        private bool ConnectDataBase()
        {
            if (_SqlConn != null) return true;
            _SqlConn = new SQLiteConnection("data source=" + _dataSource);
            _SqlConn.Open();
            return true;
        }
        #region 数据库其他操作方法

        /// <summary>
        /// 清除数据库连接
        /// </summary>
        /// <returns></returns>
        private bool ClearDataBase()
        {
            if (_SqlConn != null)
            {
                _SqlConn.Close();
                // Clearing all pools affects every pooled SQLite connection in the process, not
                // only this instance's.
                SQLiteConnection.ClearAllPools();
            }
            _SqlConn = null;
            return true;
        }

        /// <summary>
        /// 关闭操作
        /// </summary>
        /// <returns></returns>
        private bool Close()
        {
            ClearDataBase();
            return true;
        }

        #endregion

        #region 核心方法
        /// <summary>
        /// 构建Command
        /// </summary>
        /// <param name="com"></param>
        /// <param name="_sql"></param>
        /// <param name="_param"></param>
        /// <returns></returns>
        void CreateCom(SQLiteCommand com, string _sql, Dictionary<string, string> _param)
        {
            SQLiteParameter[] param = null;
            // The array is created only when there is at least one entry, so a null dictionary and
            // an empty one are handled the same way.
            if (_param != null && _param.Count > 0)
            {
                param = new SQLiteParameter[_param.Count];
            }
            int i = 0;
            if (param != null)
            {
                foreach (KeyValuePair<string, string> p in _param)
                {
                    // Each key gets an "@" prefix, so the SQL must name parameters as @key and the
                    // keys must not carry their own prefix. Every value is bound as a string.
                    param[i] = new SQLiteParameter("@" + p.Key, p.Value);
                    ++i;
                }
            }
            com.CommandText = _sql;
            // Parameters are cleared before adding, so a reused command never keeps bindings from
            // an earlier statement. A null or empty dictionary leaves the command with no
            // parameters.
            com.Parameters.Clear();
            if (param != null)
                com.Parameters.AddRange(param);
        }

        /// <summary>
        /// 非查询方法
        /// </summary>
        /// <param name="_sql"></param>
        /// <param name="_param"></param>
        /// <returns></returns>
        public int ExecuteNonQuery(string _sql, Dictionary<string, string> _param = null)
        {
            // Every call, reads included, takes the exclusive write lock, so all operations on
            // this instance run one at a time.
            rwlCache.EnterWriteLock();
            try
            {
                // The open connection in _SqlConn is reused; one is opened only when there is none.
                ConnectDataBase();
                using SQLiteCommand _SqlCom = new SQLiteCommand();
                _SqlCom.Connection = _SqlConn;
                CreateCom(_SqlCom, _sql, _param);
                return _SqlCom.ExecuteNonQuery();
            }
            finally
            {
                rwlCache.ExitWriteLock();
            }
        }

        /// <summary>
        /// 数据集查询方法
        /// </summary>
        /// <param name="_sql"></param>
        /// <param name="_param"></param>
        /// <returns></returns>
        public DataSet ExecuteDataset(string _sql, Dictionary<string, string> _param = null)
        {
            rwlCache.EnterWriteLock();
            try
            {
                ConnectDataBase();
                using SQLiteCommand _SqlCom = new SQLiteCommand();
                _SqlCom.Connection = _SqlConn;
                CreateCom(_SqlCom, _sql, _param);
                using SQLiteDataAdapter sda = new SQLiteDataAdapter(_SqlCom);
                DataSet ds = new DataSet();

                sda.Fill(ds);
                return ds;
            }
            finally
            {
                rwlCache.ExitWriteLock();
            }
        }

        /// <summary>
        /// 数据表查询方法
        /// </summary>
        /// <param name="_sql"></param>
        /// <param name="_param"></param>
        /// <returns></returns>
        public DataTable ExecuteDataTable(string _sql, Dictionary<string, string> _param = null)
        {
            rwlCache.EnterWriteLock();
            try
            {
                ConnectDataBase();
                using SQLiteCommand _SqlCom = new SQLiteCommand();
                _SqlCom.Connection = _SqlConn;
                CreateCom(_SqlCom, _sql, _param);
                using SQLiteDataAdapter sda = new SQLiteDataAdapter(_SqlCom);
                DataSet ds = new DataSet();

                sda.Fill(ds);
                // Only the first result set is returned; a statement that yields no result set
                // leaves Tables empty and the index throws.
                return ds.Tables[0];
            }
            finally
            {
                rwlCache.ExitWriteLock();
            }
        }

        /// <summary>
        /// 数据行查询方法
        /// </summary>
        /// <param name="_sql"></param>
        /// <param name="_param"></param>
        /// <returns></returns>
        public DataRow ExecuteDataRow(string _sql, Dictionary<string, string> _param = null)
        {   
            rwlCache.EnterWriteLock();
            try
            {
                ConnectDataBase();
                using SQLiteCommand _SqlCom = new SQLiteCommand();
                _SqlCom.Connection = _SqlConn;
                CreateCom(_SqlCom, _sql, _param);
                using SQLiteDataAdapter sda = new SQLiteDataAdapter(_SqlCom);
                DataSet ds = new DataSet();

                sda.Fill(ds);
                // An empty result set has no Rows[0] and throws IndexOutOfRangeException rather
                // than returning null.
                return ds.Tables[0].Rows[0];
            }
            finally
            {
                rwlCache.ExitWriteLock();
            }
        }

        /// <summary>
        /// 结果集查询方法
        /// </summary>
        /// <param name="_sql"></param>
        /// <param name="_param"></param>
        /// <returns></returns>
        public SQLiteDataReader ExecuteReader(string _sql, Dictionary<string, string> _param = null)
        {
            rwlCache.EnterWriteLock();
            try
            {
                ConnectDataBase();
                SQLiteCommand _SqlCom = new SQLiteCommand();
                _SqlCom.Connection = _SqlConn;
                CreateCom(_SqlCom, _sql, _param);
                // The lock is released as soon as this method returns, while the caller still
                // reads from the returned reader on the shared connection.
                return _SqlCom.ExecuteReader();
            }
            finally
            {
                rwlCache.ExitWriteLock();
            }
        }

        /// <summary>
        /// 单结果查询方法
        /// </summary>
        /// <param name="_sql"></param>
        /// <param name="_param"></param>
        /// <returns></returns>
        public object ExecuteScalar(string _sql, Dictionary<string, string> _param = null)
        {
            rwlCache.EnterWriteLock();
            try
            {
                ConnectDataBase();
                using SQLiteCommand _SqlCom = new SQLiteCommand();
                _SqlCom.Connection = _SqlConn;
                CreateCom(_SqlCom, _sql, _param);
                return _SqlCom.ExecuteScalar();
            }
            finally
            {
                rwlCache.ExitWriteLock();
            }
        }
        #endregion

        #region 分页
        /// <summary>
        /// 分页
        /// </summary>
        /// <param name="pageindex"></param>
        /// <param name="pagesize"></param>
        /// <param name="_sql"></param>
        /// <param name="tablename"></param>
        /// <param name="_param"></param>
        /// <returns></returns>
        public DataSet ExecutePager(ref int pagecount, int pageindex, int pagesize, string _sql, string tablename, Dictionary<string, string> _param = null)
        {
            rwlCache.EnterWriteLock();
            try
            {
                // _sql is the caller's clause after the table (alias t), such as "where t.kind =
                // @kind", and filters both the count and the page; null or empty takes every row.
                object o = this.ExecuteScalar(string.Format("select count(1) from {0} as t {1}", tablename, _sql), _param);
                // The count comes back as an object and goes through its string form, so a
                // non-numeric or null result throws here.
                int rowcount = int.Parse(o.ToString());
                // Rows are numbered by rowid, newest first, and the page offset is (pageindex - 1)
                // * pagesize, so pageindex 3 with pagesize 10 skips 20 rows. Table name, clause, size
                // and offset are formatted into the text, not bound as parameters.
                DataSet ds = this.ExecuteDataset(string.Format("select * from (select rowid as personid,* from {0} as t {3} order by personid desc) as t limit {1} offset {2}", tablename, pagesize, (pageindex - 1) * pagesize, _sql), _param);
                // Division rounded up, so 25 rows at pagesize 10 gives 3 pages, 20 rows gives 2
                // and an empty table still 1. A pagesize of 0 throws DivideByZeroException here,
                // after both queries have already run.
                pagecount = Math.Max(1, (rowcount + pagesize - 1) / pagesize);
                return ds;
            }
            finally
            {
                rwlCache.ExitWriteLock();
            }
        }
        #endregion
        /// <summary>
        /// 重置数据库文件
        /// </summary>
        public void ResetDataBass()
        {
            // ClearDataBase always returns true, so a reset always reconnects to the path in
            // _dataSource.
            if (ClearDataBase())
                ConnectDataBase();
        }
        private static SqliteCore _SqliteCore;
        public SqliteCore(string dataSource =null)
        {
            if (string.IsNullOrEmpty(dataSource))
            {
                // A null or empty path falls back to Backups.sqlite inside the folder that
                // AppRecord.Record.GetAppRecord returns.
                dataSource = AppRecord.Record.GetAppRecord() + @"\Backups.sqlite";
            }
            this.DataSource = dataSource;
            // The connection is opened right away, so a bad path fails in the constructor rather
            // than on the first query.
            _SqlConn = new SQLiteConnection("data source=" + this.DataSource);
            _SqlConn.Open();
            // The static field keeps the most recently built instance, and each new construction
            // overwrites it.
            _SqliteCore = this;
        }
    }
}
