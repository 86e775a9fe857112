/*
 * JSON handler for subject records. After the login and page-permission checks, it dispatches on
 * the Method query value either to list every subject or to create one. CreateSubject reads
 * SubjectName from the form and validates it with CheckInputData, which also calls
 * CheckSubjectExist against the database. It then inserts the subject through a generated insert
 * statement. Every reply is an indented JSON object with Success, Msg and Data.
 */
using BELTENIA.DTO;
using BELTENIA.Utility;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;

namespace BELTENIA.api
{
    /// <summary>
    /// _SubjectManagement 的摘要描述
    /// </summary>
    public class _SubjectManagement : IHttpHandler, System.Web.SessionState.IRequiresSessionState
    {
        /// <summary>
        /// Set at the start of each ProcessRequest and read by the private methods, so they must
        /// not be used before ProcessRequest runs.
        /// </summary>
        HttpRequest Request;
        HttpResponse Response;
        HttpContext _context;

        public void ProcessRequest(HttpContext context)
        {
            Request = context.Request;
            Response = context.Response;
            _context = context;

            Response.ContentType = "application/json";

            string ResultJsonString = string.Empty;

            // A user who is not logged in or lacks rights to SubjectManagement.aspx gets Msg
            // "logout", and Response.End stops the request before the dispatch below.
            if (Valid_Tool.CheckLoginState() == false || Valid_Tool.CheckAccessPermission("SubjectManagement.aspx") == false)
            {
                ResultJsonString = JsonConvert.SerializeObject(new { Success = false, Msg = "logout", Data = string.Empty }, Formatting.Indented);

                Response.Write(ResultJsonString);
                Response.End();
            }

            // Method must be present in the query string. A value that matches no case leaves
            // ResultJsonString empty, so the response body is empty.
            switch (Request.QueryString["Method"].ToString().Trim())
            {
                case "GetDataList":
                    ResultJsonString = GetDataList();
                    break;
                case "CreateSubject":
                    ResultJsonString = CreateSubject();
                    break;
            }

            Response.Write(ResultJsonString);
            return;
        }
        private string GetDataList()
        {
            // Newtonsoft writes a DataTable as an array of row objects keyed by column name, so
            // these aliases become the JSON keys the client sees.
            string sql = @"SELECT id AS 科目代碼, SubjectName AS 科目名稱 FROM subject;";

            DataTable DT = DB_Tool.Select_DataTable(sql);

            return JsonConvert.SerializeObject(new { Success = true, Msg = String.Empty, Data = DT }, Formatting.Indented);
        }


        /// <summary>
        /// 檢查 新建/修改科目 的在資料庫中是否已存在相同科目
        /// </summary>
        private bool CheckSubjectExist( string SubjectName)
        {            
            // Yields 1 when some row already has this SubjectName and 0 otherwise; the comparison
            // follows the database's collation.
            string sql = @"select EXISTS(SELECT * FROM subject where SubjectName = @SubjectName);";

            var sqlParam = new
            {
                SubjectName = SubjectName
            };

            return DB_Tool.Select_Single<int>(sql, sqlParam) == 1 ? true: false;
        }

        /// <summary>
        /// 檢查輸入的資料，有沒有沒填或不符合語法規範的地方
        /// </summary>
        /// <param name="SubjectName">新科目名稱</param>
        private string CheckInputData(string SubjectName)
        {
            string Result = string.Empty;

            // The caller has already turned missing and whitespace-only input into an empty
            // string, so this also catches blank names.
            if (SubjectName == string.Empty)
            {
                Result += "科目名稱未填\n";
            }


            // Runs even when the name is empty, and its message is appended, so several problems
            // can be reported in one reply separated by newlines.
            if (CheckSubjectExist(SubjectName:SubjectName))
            {
                Result += "科目已存在\n";
            }

            // An empty string means the input passed; anything else is the message to show.
            return Result;
        }

        /// <summary>
        /// 新建科目
        /// </summary>
        private string CreateSubject()
        {
            // Non-blank input is kept as sent, without trimming.
            string SubjectName = string.IsNullOrWhiteSpace(Request.Form["SubjectName"]) ? string.Empty: Request.Form["SubjectName"].ToString();

            string CheckInputResult = string.Empty;
            CheckInputResult = CheckInputData(SubjectName: SubjectName);
            // Any validation message ends the request before the database is written.
            if (CheckInputResult != "")
            {
                return JsonConvert.SerializeObject(new { Success = false, Msg = CheckInputResult, Data = string.Empty }, Formatting.Indented);
            }


            string sql = string.Empty;

            object sqlParam = null;
            

            // The insert text comes from the subject type with the id column left out; the
            // parameter object below supplies SubjectName.
            sql = DB_Tool.CreateInsertSqlString<subject>("subject", new List<string> { "id" });

            sqlParam = new
            {
                SubjectName = SubjectName
            };

            int EffectRow = DB_Tool.Insert_Single(sql, sqlParam);

            // Anything other than exactly one affected row is reported as "新增失敗".
            if (EffectRow != 1)
            {
                return JsonConvert.SerializeObject(new { Success = false, Msg = "新增失敗", Data = string.Empty }, Formatting.Indented);
            }

            return JsonConvert.SerializeObject(new { Success = true, Msg = string.Empty, Data = string.Empty }, Formatting.Indented);
        }

        /// <summary>
        /// False, so ASP.NET uses a fresh handler for each request, which the per-request
        /// Request/Response fields depend on.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }

    }
}
