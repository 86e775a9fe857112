/*
 * Backs the create-student form with two actions chosen by the Method query value. GetSubjectInfos
 * lists the department table. AddStudent checks the posted fields, rejects an account name that
 * already exists, then writes a student_info row followed by an account row with a hashed password
 * and the student user type. Only a logged-in user with access to CreateStudent.aspx gets past
 * ProcessRequest; everyone else receives msgTxt "logout".
 */
using BELTENIA.DTO;
using BELTENIA.Enums;
using BELTENIA.Utility;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Web;

namespace BELTENIA.api
{
    /// <summary>
    /// _CreateStudent 的摘要描述
    /// </summary>
    public class _CreateStudent : IHttpHandler, System.Web.SessionState.IRequiresSessionState
    {
        //以下是要使用到提示用的一些回傳物件
        //status 表示是否有問題 有問題的話為 false 沒有問題的話為 true
        //msgTxt 如果 status 為 false 的時候紀錄問題的描述訊息
        //obj 會回傳使用時需要的物件內容

        private System.Web.HttpRequest Request;
        private System.Web.HttpResponse Response;
        private HttpContext _context;

        public void ProcessRequest(HttpContext context)
        {
            Request = context.Request;
            Response = context.Response;
            _context = context;
            Response.ContentType = "application/json";

            var jsonTxt = string.Empty;

            //確保已經登入、且有此頁面權限 (老師) 的狀態下才會執行動作
            if (!Valid_Tool.CheckLoginState() || !Valid_Tool.CheckAccessPermission("CreateStudent.aspx"))
            {
                jsonTxt = JsonConvert.SerializeObject(new { status = false, msgTxt = "logout", obj = string.Empty }, Formatting.Indented);
                Response.Write(jsonTxt);
                // Response.End keeps unauthorized calls from reaching the actions below.
                Response.End();
            }


            //多方法判斷
            switch (Request.QueryString["Method"].ToString().Trim())
            {
                //當取得科目資訊時
                case "GetSubjectInfos":
                    jsonTxt = GetSubjectInfos();
                    break;
                //當頁面按下新增按鈕時
                case "AddStudent":
                    jsonTxt = AddStudent();
                    break;

            }

            // An unmatched Method leaves jsonTxt empty, so the response body is empty.
            Response.Write(jsonTxt);
        }

        private string GetSubjectInfos()
        {
            // Reads every row and column of the department table.
            var sql = "SELECT * FROM department";
            var dt = DB_Tool.Select_DataTable(sql, null);

            return JsonConvert.SerializeObject(new { status = true, msgTxt = string.Empty, obj = dt }, Formatting.Indented);
        }

        private string AddStudent()
        {
            string Acct = string.IsNullOrWhiteSpace(Request.Form["Acct"]) ? string.Empty : Request.Form["Acct"].ToString();
            string Pwd = string.IsNullOrWhiteSpace(Request.Form["Pwd"]) ? string.Empty : Request.Form["Pwd"].ToString();
            string Name = string.IsNullOrWhiteSpace(Request.Form["Name"]) ? string.Empty : Request.Form["Name"].ToString();
            // A blank Department becomes -1; Department is not among the fields that
            // CheckInputData checks.
            int Department = string.IsNullOrWhiteSpace(Request.Form["Department"]) ? -1 : int.Parse(Request.Form["Department"].ToString());

            string errorMsg = string.Empty;

            //取得輸入 + 資料檢查
            errorMsg = CheckInputData(Acct, Pwd, Name);
            // Any missing field stops the insert, and the message lists each one; for example, a
            // blank Acct and Name give two lines.
            if (errorMsg != "") {
                return JsonConvert.SerializeObject(new { status = false, msgTxt = errorMsg, obj = string.Empty }, Formatting.Indented);
            }

            //檢查帳號是否已經存在
            if (CheckAcctExist(Acct))
            {
                return JsonConvert.SerializeObject(new { status = false, msgTxt = "帳號已存在", obj = string.Empty }, Formatting.Indented);
            }

            #region 多筆SQL執行專用

            object param = null;
            #endregion

            //新增學生資料
            string insert_sql = DB_Tool.CreateInsertSqlString<student_info>("student_info", new List<string>() { "id" });
            // The property names follow student_info, the type the insert statement is built from.
            param = new { Acct = Acct, Name = Name, DepartmentId = Department };
            // Student details are written before the account row, and a failure at either step
            // returns 新增失敗.
            if (DB_Tool.Insert_Single(insert_sql, param) != 1)
            {
                return JsonConvert.SerializeObject(new { status = false, msgTxt = "新增失敗", obj = string.Empty }, Formatting.Indented);
            }

            //新增帳號資料
            insert_sql = DB_Tool.CreateInsertSqlString<account>("account", new List<string>() { "id" });
            // Only the HashPwd result is stored, and UserType is fixed to the student value, so
            // this handler creates only student accounts.
            param = new { Acct = Acct, Pwd = Valid_Tool.HashPwd(Pwd), UserType = (int)UserIdentity.學生 };
            if (DB_Tool.Insert_Single(insert_sql, param) != 1)
            {
                return JsonConvert.SerializeObject(new { status = false, msgTxt = "新增失敗", obj = string.Empty }, Formatting.Indented);
            }

            return JsonConvert.SerializeObject(new { status = true, msgTxt = string.Empty, obj = string.Empty }, Formatting.Indented);
        }

        private bool CheckAcctExist(string Acct)
        {
            var sql = $@"select EXISTS(SELECT * FROM account where Acct = @Acct)";
            object param = new { Acct = Acct };

            // EXISTS yields 1 when an account row already uses this Acct, and 0 otherwise.
            return (DB_Tool.Select_Single<int>(sql, param) == 1);
        }

        /// <summary>
        /// Returns an empty string when Acct, Pwd and Name are all present; AddStudent has already
        /// turned blank inputs into empty strings.
        /// </summary>
        private string CheckInputData(string Acct, string Pwd, string Name)
        {
            string msgTxt = string.Empty;
            
            if (Acct == string.Empty)
            {
                msgTxt += "帳號未填\n";
            }

            if (Pwd == string.Empty)
            {
                msgTxt += "密碼未填\n";
            }

            if (Name == string.Empty)
            {
                msgTxt += "姓名未填\n";
            }

            return msgTxt;
        }

        public bool IsReusable
        {
            get
            {
                // False because the fields hold the current request's objects.
                return false;
            }
        }
    }
}
