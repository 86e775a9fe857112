/*
 * Teacher-side JSON handler for managing students, guarded by a login check and the access
 * permission for ViewStudentList.aspx. Based on the Method query value, it lists all students with
 * department names, returns the department list, loads one student by an Acct form field, or
 * updates that student. The update logic mirrors the student self-edit handler, but the target
 * account comes from the request form instead of the session. The profile and password updates run
 * as separate statements, so a failed password change leaves the profile change in place.
 */
using BELTENIA.DTO;
using BELTENIA.Utility;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Linq;
using System.Web;

/// <summary>
/// 老師專區 - 學生當案 : 老師 看學生名單
/// </summary>
namespace BELTENIA.api
{
    /// <summary>
    /// _ViewStudentList 的摘要描述
    /// </summary>
    public class _ViewStudentList : IHttpHandler, System.Web.SessionState.IRequiresSessionState
    {
        /// <summary>
        /// Set per request in ProcessRequest before the dispatch.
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

            // Both login and page permission must pass; otherwise a "logout" reply is written and
            // Response.End stops the request.
            if (Valid_Tool.CheckLoginState() == false || Valid_Tool.CheckAccessPermission("ViewStudentList.aspx") == false)
            {
                ResultJsonString = JsonConvert.SerializeObject(new { Success = false, Msg = "logout", Data = string.Empty }, Formatting.Indented);

                Response.Write(ResultJsonString);
                Response.End();
            }


            // Method must be present; an unmatched value leaves the body empty.
            switch (Request.QueryString["Method"].ToString().Trim())
            {
                case "GetStuList":
                    ResultJsonString = GetStuList();
                    break;

                case "GetDepartmentList":
                    ResultJsonString = GetDepartmentList();
                    break;

                case "GetStuData":
                    ResultJsonString = GetStuData();
                    break;

                case "UpdatePersonalData":
                    ResultJsonString = UpdatePersonalData();
                    break;
            }

            Response.Write(ResultJsonString);
            return;
        }





        /// <summary>
        /// 取得 學生列表
        /// </summary>
        private string GetStuList()
        {
            // The join to account selects no column. It still repeats a student row once for each
            // account row sharing that Acct.
            string sql = @"
            SELECT 
                student_info.id AS 學生編號,
                student_info.Acct AS 學生帳號,
                student_info.Name AS 學生姓名,
                department.DepartmentName AS 科系名稱
            FROM
                student_info
                    LEFT JOIN
                department ON student_info.DepartmentId = department.id
                    LEFT JOIN
                account ON student_info.Acct = account.Acct;
            ";

            DataTable DT = DB_Tool.Select_DataTable(sql);

            return JsonConvert.SerializeObject(new { Success = true, Msg = String.Empty, Data = DT }, Formatting.Indented);
        }


        /// <summary>
        /// 取得 科系列表
        /// </summary>
        private string GetDepartmentList()
        {
            return Common_Tool.GetDepartmentList();
        }

        private string GetStuData()
        {
            // A missing or blank Acct becomes an empty string and is used in the WHERE as-is.
            string Acct = string.IsNullOrWhiteSpace(Request.Form["Acct"]) ? string.Empty : Request.Form["Acct"].ToString();


            string sql = @"
            SELECT 
                Name, DepartmentId
            FROM
                student_info
                    LEFT JOIN
                account ON student_info.Acct = account.Acct
            WHERE
                student_info.Acct = @Acct
            ";

            var sqlParam = new
            {
                Acct = Acct
            };

            System.Data.DataTable DT = DB_Tool.Select_DataTable(sql, sqlParam);

            // This expects the query to return a row; an Acct with no student leaves the table
            // empty and Rows[0] throws.
            System.Data.DataRow DR = DT.Rows[0];

            // Turns the single row into a column-name-to-value dictionary, so Data is one object
            // with Name and DepartmentId.
            var items = DR.Table.Columns.Cast<System.Data.DataColumn>().ToDictionary(c => c.ColumnName, c => DR[c]);

            return JsonConvert.SerializeObject(new { Success = true, Msg = string.Empty, Data = items }, Formatting.Indented);

        }


        /// <summary>
        /// 檢查輸入的資料，有沒有沒填或不符合語法規範的地方
        /// </summary>
        /// <param name="Name">學生姓名</param>
        private string CheckInputData(string Name)
        {
            string Result = string.Empty;

            if (Name == string.Empty)
            {
                Result += "姓名未填\n";
            }

            return Result;
        }

        /// <summary>
        /// 更新學生個人資料
        /// </summary>
        private string UpdatePersonalData()
        {
            // The teacher names the target account in the form; nothing here ties it to the
            // session user.
            string Acct = string.IsNullOrWhiteSpace(Request.Form["Acct"]) ? string.Empty : Request.Form["Acct"].ToString();

            string Name = string.IsNullOrWhiteSpace(Request.Form["Name"]) ? string.Empty : Request.Form["Name"].ToString();

            // A blank DepartmentId is stored as -1; a non-numeric value makes int.Parse throw.
            int DepartmentId = string.IsNullOrWhiteSpace(Request.Form["DepartmentId"]) ? -1 : int.Parse(Request.Form["DepartmentId"].ToString());

            string Pwd = string.IsNullOrWhiteSpace(Request.Form["Pwd"]) ? string.Empty : Request.Form["Pwd"].ToString();


            string CheckInputResult = string.Empty;
            // Only the name is checked; an empty Acct still reaches the update.
            CheckInputResult = CheckInputData(Name);
            if (CheckInputResult != "")
            {
                return JsonConvert.SerializeObject(new { Success = false, Msg = CheckInputResult, Data = string.Empty }, Formatting.Indented);
            }


            string sql = string.Empty;



            sql = @"update student_info set Name = @Name, DepartmentId = @DepartmentId where Acct = @Acct";

            var sqlParam = new
            {
                Name = Name,
                DepartmentId = DepartmentId,
                Acct = Acct
            };

            // If no student_info row has this Acct, EffectRow is 0 and the name/department failure
            // message is returned.
            int EffectRow = DB_Tool.Update(sql, sqlParam);

            if (EffectRow != 1)
            {
                return JsonConvert.SerializeObject(new { Success = false, Msg = "更新 姓名，科系 失敗", Data = string.Empty }, Formatting.Indented);
            }


            //密碼未填時，不更改登入密碼
            if (Pwd == string.Empty)
            {
                return JsonConvert.SerializeObject(new { Success = true, Msg = string.Empty, Data = string.Empty }, Formatting.Indented);
            }

            // UserType = 2 restricts the password change to the student account row for this Acct.
            sql = @"update account set Pwd = @Pwd where Acct = @Acct and UserType = 2";

            var pwdParam = new
            {
                Pwd = Valid_Tool.HashPwd(Pwd),
                Acct = Acct ,

            };

            EffectRow = DB_Tool.Update(sql, pwdParam);

            // The student_info change has already been applied when this reports a password
            // failure.
            if (EffectRow != 1)
            {
                return JsonConvert.SerializeObject(new { Success = false, Msg = "更新登入密碼失敗", Data = string.Empty }, Formatting.Indented);
            }


            return JsonConvert.SerializeObject(new { Success = true, Msg = string.Empty, Data = string.Empty }, Formatting.Indented);
        }



        /// <summary>
        /// False, so each request gets a fresh handler and its own per-request fields.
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
