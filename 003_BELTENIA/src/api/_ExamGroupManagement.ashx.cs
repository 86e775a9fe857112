/*
 * Serves JSON for the exam-group screen: ProcessRequest checks login and page permission, then
 * dispatches on the Method query value to one of four list queries or to CreateExam. Every reply
 * has the same shape (IsSuccess, ErrMsg, Data), and the list queries put a DataTable in Data.
 * CreateExam reads form fields, turns blank numeric fields into -1, validates them with
 * CheckInputData and inserts one exams row. ProcessRequest sets the Request, Response and _context
 * properties first, and every helper reads them, so no helper may run before that.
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
    /// _ExamGroupManagement 的摘要描述
    /// </summary>
    public class _ExamGroupManagement : IHttpHandler, System.Web.SessionState.IRequiresSessionState
    {
        /// <summary>
        /// Set per request by ProcessRequest; the helpers read form and query values through this
        /// property instead of taking parameters.
        /// </summary>
        private HttpRequest Request { get; set; }
        private HttpResponse Response { get; set; }
        private HttpContext _context { get; set; }
        public void ProcessRequest(HttpContext context)
        {
            Request = context.Request;
            Response = context.Response;
            _context = context;
            Response.ContentType = "application/json";
            string strJson = string.Empty;

            // Response.End stops the request after the logout reply is written, so the dispatch
            // below is not reached by a user who is not logged in or lacks access to
            // ExamGroupManagement.aspx.
            if (Valid_Tool.CheckLoginState() == false || Valid_Tool.CheckAccessPermission("ExamGroupManagement.aspx") == false)
            {
                strJson = JsonConvert.SerializeObject(new { IsSuccess = false, ErrMsg = "logout", Data = string.Empty }, Formatting.Indented);
                Response.Write(strJson);
                Response.End();
            }

            // An unmatched Method value leaves strJson empty, so an empty body is written with the
            // JSON content type.
            switch (Request.QueryString["Method"].ToString().Trim())
            {
                case "GetExamList":
                    strJson = GetExamList();
                    break;
                case "GetQuestionBankList":
                    strJson = GetQuestionBankList();
                    break;
                case "GetExamTypeList":
                    strJson = GetExamTypeList();
                    break;
                case "GetStuList":
                    strJson = GetStuList();
                    break;
                case "CreateExam":
                    strJson = CreateExam();
                    break;
            }

            Response.Write(strJson);
        }

        private string GetExamList()
        {
            // The left join keeps exams whose ExamTypeId has no row in examtype_id_map, and their
            // type column comes back null. StuIds is returned as the raw stored string.
            string strSql = @"
            SELECT 
                exams.id AS 測驗編號,
                QuestionBankId AS 題庫編號,
                StuIds AS 學生編號群組,
                examtype_id_map.Descript AS 測驗類型,
                CreateTime AS 建立時間
            FROM
                exams
                    LEFT JOIN
                examtype_id_map ON exams.ExamTypeId = examtype_id_map.id;
            ";

            DataTable dt = DB_Tool.Select_DataTable(strSql);

            string strJson = JsonConvert.SerializeObject(new { IsSuccess = true, ErrMsg = string.Empty, Data = dt }, Formatting.Indented);
            return strJson;
        }

        private string GetQuestionBankList()
        {
            string strSql = @"
            SELECT 
                question_banks.id AS 題庫編號,
                QuestionBankName AS 題庫名稱,
                subject.SubjectName AS 科目名稱,
                question_level_id_map.Descript AS 難易程度,
                QuestionIds AS 題目編號,
                TestTime AS 測驗時間,
                QuestionCount AS 題目數量,
                CreateTime AS 建立時間,
                UpdateTime AS 更新時間
            FROM
                question_banks
                    LEFT JOIN
                subject ON question_banks.SubjectId = subject.id
                    LEFT JOIN
                question_level_id_map ON question_banks.Level = question_level_id_map.id;
            ";

            DataTable dt = DB_Tool.Select_DataTable(strSql);

            string strJson = JsonConvert.SerializeObject(new { IsSuccess = true, ErrMsg = string.Empty, Data = dt }, Formatting.Indented);
            return strJson;
        }

        private string GetExamTypeList()
        {
            string strSql = @"SELECT * FROM examtype_id_map;";

            DataTable dt = DB_Tool.Select_DataTable(strSql);

            string strJson = JsonConvert.SerializeObject(new { IsSuccess = true, ErrMsg = string.Empty, Data = dt }, Formatting.Indented);
            return strJson;
        }

        private string GetStuList()
        {
            string strSql = @"
            SELECT student_info.id as 學生編號, Acct as 帳號, Name as 姓名, DepartmentName as 科系
            FROM student_info LEFT JOIN department 
            ON department.id = student_info.DepartmentId;
            ";

            DataTable dt = DB_Tool.Select_DataTable(strSql);

            string strJson = JsonConvert.SerializeObject(new { IsSuccess = true, ErrMsg = string.Empty, Data = dt }, Formatting.Indented);
            return strJson;
        }

        /// <summary>
        /// Adds one newline-ended message per problem, so several problems are reported together;
        /// an empty return means every check passed. The -1 values it tests for are CreateExam's
        /// defaults for blank fields.
        /// </summary>
        private string CheckInputData(int ExamTypeId, int QBId, string StuIds)
        {
            string ErrMsg = string.Empty;

            if (ExamTypeId == -1)
            {
                ErrMsg += "未選擇測驗類型\n";
            }

            if (QBId == -1)
            {
                ErrMsg += "未選擇題庫\n";
            }

            if (string.IsNullOrWhiteSpace(StuIds))
            {
                ErrMsg += "未選擇學生\n";
            }

            return ErrMsg;
        }

        private string CreateExam()
        {
            // A blank field becomes -1 here, so Convert.ToInt32 never receives an empty value and
            // CheckInputData can report the field instead.
            int ExamTypeId = string.IsNullOrWhiteSpace(Request.Form["ExamTypeId"]) ? -1 : Convert.ToInt32(Request.Form["ExamTypeId"]);
            int QBId = string.IsNullOrWhiteSpace(Request.Form["QBId"]) ? -1 : Convert.ToInt32(Request.Form["QBId"]);
            // StuIds is stored unchanged. The student-side list later splits it on commas and
            // matches ids exactly, so ids must arrive joined by commas, e.g. "3,12,40".
            string StuIds = string.IsNullOrWhiteSpace(Request.Form["StuIds"]) ? string.Empty : Request.Form["StuIds"].ToString();

            //確認欄位是否符合要求
            string strErrMsg = string.Empty;
            strErrMsg = CheckInputData(ExamTypeId, QBId, StuIds);
            if (strErrMsg != "")
            {
                string strErrJason = JsonConvert.SerializeObject(new { IsSuccess = false, ErrMsg = strErrMsg, Data = string.Empty }, Formatting.Indented);
                return strErrJason;
            }

            //處理時間
            DateTime CreateTime = DateTime.Now;

            //查詢資料庫
            string s = DB_Tool.CreateInsertSqlString<exams>("exams", new List<string>() { "id" });
            // The insert statement built above leaves out id, so the database assigns it.
            // CreateTime is the server's local time when the request runs.
            exams e = new exams()
            {
                QuestionBankId = QBId,
                StuIds = StuIds,
                ExamTypeId = ExamTypeId,
                CreateTime = CreateTime
            };

            int feedback = DB_Tool.Insert_Single(s, e);

            // Any result other than 1 from Insert_Single is reported with the fixed failure
            // message.
            if (feedback != 1)
            {
                string strErrJason = JsonConvert.SerializeObject(new { IsSuccess = false, ErrMsg = "新增失敗", Data = string.Empty }, Formatting.Indented);
                return strErrJason;
            }
            else
            {
                string strJason = JsonConvert.SerializeObject(new { IsSuccess = true, ErrMsg = string.Empty, Data = string.Empty }, Formatting.Indented);
                return strJason;
            }
        }
        /// <summary>
        /// False makes ASP.NET create a new handler for each request. This is needed because
        /// Request, Response and _context are stored on the instance.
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
