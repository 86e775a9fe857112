/*
 * Runs SQL against MySQL through Dapper, using one connection string read once from the beltenia
 * config entry on first use of the class. Each call opens its own MySqlConnection in a using block
 * and disposes it before returning, so calls share no connection or transaction. The select
 * helpers return the first row, a DataTable or a list. Insert_Single and Update both go through
 * DoSQL, which wraps the statement in a transaction. CreateInsertSqlString only builds INSERT text
 * whose parameter names match T's properties, to be run with an object of T.
 */
using Dapper;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Reflection;

namespace BELTENIA.Utility
{
    public class DB_Tool
    {
        /// <summary>
        /// Without a beltenia entry the indexer yields null, and reading ConnectionString fails the
        /// type initializer on first use.
        /// </summary>
        private static String cnstr = ConfigurationManager.ConnectionStrings["beltenia"].ConnectionString;
        

        /// <summary>
        /// 建立  Insert Into 的 SQL 語法
        /// ※記得在 Class 中設定好與資料庫對映的屬性
        /// ※如果是要自動增號，記得把Id屬性拿掉
        /// </summary>
        /// <typeparam name="T">要新增的資料載體物件的型別</typeparam>
        /// <param name="TableName">要操作的資料表名稱</param>
        /// <param name="skipColNames">要忽略的欄位名稱 ex: { ID,Password }</param>
        /// <returns></returns>
        public static String CreateInsertSqlString<T>(String TableName, List<String> skipColNames = null)
        {
            //取得 T 中的屬性名稱
            String[] cols = null;

            //要忽略的欄位
            if (skipColNames == null)
            {
                // Every public property of T becomes a column, in the order GetProperties returns
                // them.
                cols = typeof(T)
                       .GetProperties()
                       .Select(p => p.Name)
                       .ToArray();
            }
            else
            {
                // Names in skipColNames must match property names exactly, including case.
                cols = typeof(T)
                        .GetProperties()
                        .Where(p => !skipColNames.Contains(p.Name))
                        .Select(p => p.Name)
                        .ToArray();
            }


            //SQL語法的前半段
            String left = String.Join(",", cols);

            //SQL語法的後半部
            String right = "@" + String.Join(",@", cols);

            // Example: table student and a class with Name and Age give INSERT INTO student
            // (Name,Age) VALUES (@Name,@Age).
            return String.Format("INSERT INTO {0} ({1}) VALUES ({2})", TableName, left, right);
        }

       

        public static T Select_Single<T>(string Sql, object Parameters = null)
        {
            // When no row matches, QueryFirstOrDefault returns default(T), which is null for
            // reference types and 0 for int. Dapper opens the closed connection itself.
            T result = default(T);

            using (IDbConnection connect = new MySqlConnection(cnstr))
            {
                if (Parameters == null)
                {
                    result = connect.QueryFirstOrDefault<T>(Sql);
                    return result;
                }

                result = connect.QueryFirstOrDefault<T>(Sql, param: Parameters);

            }

            return result;
        }
        public static DataTable Select_DataTable(string Sql, object Parameters = null)
        {
            // The DataTable takes its columns from the reader's schema. If the query returns no
            // rows, it comes back empty rather than null.
            DataTable dt = new DataTable();

            using (IDbConnection conn = new MySqlConnection(cnstr))
            {
                if (Parameters == null)
                {
                    using (var reader = conn.ExecuteReader(Sql))
                    {
                        dt.Load(reader);
                    }
                    return dt;
                }

                using (var reader = conn.ExecuteReader(Sql, Parameters))
                {
                    dt.Load(reader);
                }
            }

            return dt;
        }
        public static List<T> Select_List<T>(string Sql, object Parameters = null)
        {
            // Dapper's Query buffers every row by default, so the list is complete before the
            // connection is disposed. No rows gives an empty list, not null.
            List<T> result = null;

            using (IDbConnection connect = new MySqlConnection(cnstr))
            {
                if (Parameters == null)
                {                    
                    result = connect.Query<T>(Sql).ToList();
                    return result;
                }

                result = connect.Query<T>(Sql,Parameters).ToList();

            }


            return result;

            
        }

        /// <summary>
        /// Insert_Single and Update add nothing of their own. Both return DoSQL's affected-row
        /// count, or -1.
        /// </summary>
        public static int Insert_Single(string Sql, object InsertObj = null)
        {
            return DoSQL(Sql, InsertObj);
        }

        public static int Update(string Sql, object Parameters = null)
        {
            return DoSQL(Sql, Parameters);
        }


        /// <summary>
        /// 檢查資料庫連線狀態，如果是關閉的，則開啟
        /// </summary>
        /// <param name="db"></param>
        private static void CheckConnection(IDbConnection db)
        {
            if (db.State == ConnectionState.Closed)
            {
                // BeginTransaction needs an open connection, so DoSQL calls this before starting
                // one.
                db.Open();
            }
        }

        /// <summary>
        /// 執行SQL
        /// </summary>
        /// <param name="Sql">SQL語法</param>
        /// <param name="Obj">參數物件，可為null 如果要插入在前面加入:</param>
        /// <returns></returns>
        private static int DoSQL(string Sql, object Obj = null)
        {
            // Stays -1 only if Execute throws. The exception is caught and rolled back, so callers
            // receive -1 rather than an exception.
            int result = -1;
            //Connection
            using (IDbConnection db = new MySqlConnection(cnstr))
            {
                //檢查是否為連線檢查，如果不是，打開連線
                CheckConnection(db);

                //開啟transaction 
                using (IDbTransaction tran = db.BeginTransaction())
                {
                    try
                    {
                        //執行
                        result = db.Execute(Sql, Obj, transaction: tran);

                        // Execute's row count, for example 3 for an UPDATE touching three rows, is
                        // already stored in result before Commit runs.
                        tran.Commit();
                    }
                    catch (Exception e)
                    {
                        string error = e.ToString();

                        tran.Rollback();
                    }
                }


            }

            return result;
        }


    }
}
