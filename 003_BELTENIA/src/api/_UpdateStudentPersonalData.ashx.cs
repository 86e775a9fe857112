/*
 * JSON handler through which a logged-in student reads and edits their own profile; the student is
 * identified only by the SID session value, never by a form field. It checks login but not page
 * permission. UpdatePersonalData validates the name, finds the student's account from SID, and
 * updates Name and DepartmentId in student_info. It then changes the password in account only if a
 * new one was sent. The two updates run as separate statements, so a failed password change leaves
 * the name and department change in place.
 */
using BELTENIA.Utility;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Web;

namespace BELTENIA.api
{
    /// <summary>
    /// _UpdateStudentPersonalData 的摘要描述
    /// </summary>
    public class _UpdateStudentPersonalData : IHttpHandler, System.Web.SessionState.IRequiresSessionState
    {
        /// <summary>
        /// Set per request in ProcessRequest; _context gives the private methods access to the
        /// session.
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

            // Only login is verified here, with no page-permission check like the other handlers.
            if (Valid_Tool.CheckLoginState() == false)
            {
                ResultJsonString = JsonConvert.SerializeObject(new { Success = false, Msg = "logout", Data = string.Empty }, Formatting.Indented);

                Response.Write(ResultJsonString);
                Response.End();
            }


            // A Method value that matches no case leaves the response body empty.
            switch (Request.QueryString["Method"].ToString().Trim())
            {
                case "GetStuData":
                    ResultJsonString = GetStuData();
                    break;

                case "GetDepartmentList":
                    ResultJsonString = GetDepartmentList();
                    break;

                case "UpdatePersonalData":
                    ResultJsonString = UpdatePersonalData();
                    break;
            }

            Response.Write(ResultJsonString);
            return;
        }


        private string GetStuData()
        {
           
            // The join to account adds no selected column; only Name and DepartmentId are
            // returned, for the row whose id equals the session SID.
            string sql = @"
            SELECT 
                student_info.Name,
                student_info.DepartmentId
            FROM
                student_info
                    LEFT JOIN
                account ON student_info.Acct = account.Acct
            WHERE
                student_info.id = @SID
            ";

            // Calling ToString on the session value requires SID to be set in the session.
            var sqlParam = new
            {
                SID = _context.Session["SID"].ToString()
            };

            System.Data.DataTable DT = DB_Tool.Select_DataTable(sql, sqlParam);

            // This expects at least one row; an SID with no matching student leaves the table
            // empty and Rows[0] throws.
            System.Data.DataRow DR = DT.Rows[0];

            // Turns the single row into a column-name-to-value dictionary, so Data serializes as
            // one object such as {"Name": ..., "DepartmentId": 3} rather than an array.
            var items = DR.Table.Columns.Cast<System.Data.DataColumn>().ToDictionary(c => c.ColumnName, c => DR[c]);

            return JsonConvert.SerializeObject(new { Success = true, Msg = string.Empty, Data = items }, Formatting.Indented);

        }

        /// <summary>
        /// 取得 科系列表
        /// </summary>
        private string GetDepartmentList()
        {
            return Common_Tool.GetDepartmentList();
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
            string Name = string.IsNullOrWhiteSpace(Request.Form["Name"]) ? string.Empty : Request.Form["Name"].ToString();

            // A missing DepartmentId becomes -1 and is written as-is; a non-numeric value makes
            // int.Parse throw.
            int DepartmentId = string.IsNullOrWhiteSpace(Request.Form["DepartmentId"]) ? -1 : int.Parse(Request.Form["DepartmentId"].ToString());

            string Pwd = string.IsNullOrWhiteSpace(Request.Form["Pwd"]) ? string.Empty : Request.Form["Pwd"].ToString();



            string CheckInputResult = string.Empty;
            // Only the name is validated; DepartmentId and Pwd are not checked.
            CheckInputResult = CheckInputData(Name);
            if (CheckInputResult != "")
            {
                return JsonConvert.SerializeObject(new { Success = false, Msg = CheckInputResult, Data = string.Empty }, Formatting.Indented);
            }


            string sql = string.Empty;

            // The account to update is looked up from the session, not taken from the form.
            string Acct = GetStuAcct();

            sql = @"update student_info set Name = @Name, DepartmentId = @DepartmentId where Acct = @Acct";

            var sqlParam = new
            {
                Name = Name,
                DepartmentId = DepartmentId,
                Acct = Acct
            };

            // Exactly one updated row counts as success; any other count returns the
            // name/department failure message.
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

            // UserType = 2 limits the change to the student row for this account, matching the 學生
            // value in UserIdentity.
            sql = @"update account set Pwd = @Pwd where Acct = @Acct and UserType = 2";

            var pwdParam = new
            {
                Pwd = Valid_Tool.HashPwd(Pwd),
                Acct = Acct,

            };

            EffectRow = DB_Tool.Update(sql, pwdParam);

            // By this point student_info has already been changed, so this failure reports only
            // the password part.
            if (EffectRow != 1)
            {
                return JsonConvert.SerializeObject(new { Success = false, Msg = "更新登入密碼失敗", Data = string.Empty }, Formatting.Indented);
            }


            return JsonConvert.SerializeObject(new { Success = true, Msg = string.Empty, Data = string.Empty }, Formatting.Indented);
        }



        /// <summary>
        /// 依登入的Session 中的 SID 來找學生帳號
        /// </summary>
        private string GetStuAcct()
        {
            // Maps the session's student id to the account name used as the key by both updates.
            string sql = @"SELECT Acct FROM student_info where id = @SID";

            var sqlParam = new
            {
                SID = Convert.ToInt32( _context.Session["SID"] )
            };


            return DB_Tool.Select_Single<string>(sql, sqlParam);
        }




        /// <summary>
        /// False, so each request gets its own handler instance.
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
