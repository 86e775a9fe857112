/*
 * Teacher-side JSON handler for exam results, guarded by a login check and the access permission
 * for TeacherViewStudentExamScore.aspx. Based on the Method query value, it either lists every
 * student's exam records or returns one record's per-question detail. The detail comes from
 * Common_Tool.ShowExamResultDetail, the same routine the student score handler calls. Results are
 * written as indented JSON with Success, Msg and Data.
 */
using BELTENIA.Utility;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Web;

/// <summary>
/// 老師 - 觀看學生測驗分數
/// </summary>
namespace BELTENIA.api
{
    /// <summary>
    /// _TeacherViewStudentExamScore 的摘要描述
    /// </summary>
    public class _TeacherViewStudentExamScore : System.Web.IHttpHandler, System.Web.SessionState.IRequiresSessionState
    {
        /// <summary>
        /// Filled in by ProcessRequest for each request before any private method reads them.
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

            // When the check fails, a "logout" reply is written and Response.End stops the
            // request, so no data is returned.
            if (Valid_Tool.CheckLoginState() == false || Valid_Tool.CheckAccessPermission("TeacherViewStudentExamScore.aspx") == false)
            {
                ResultJsonString = JsonConvert.SerializeObject(new { Success = false, Msg = "logout", Data = string.Empty }, Formatting.Indented);

                Response.Write(ResultJsonString);
                Response.End();
            }

            // A Method value that matches no case writes an empty body.
            switch (Request.QueryString["Method"].ToString().Trim())
            {
                case "GetExamScoreList":
                    ResultJsonString = GetExamScoreList();
                    break;
                case "ShowExamResultDetail":
                    ResultJsonString = ShowExamResultDetail();
                    break;

            }

            Response.Write(ResultJsonString);
            return;
        }

        private string GetExamScoreList()
        {
            // There is no WHERE clause, so records of all students are returned. With LEFT JOINs,
            // a record whose exam, bank, subject, level, type, student or department row is
            // missing still appears, with those columns null.
            string sql = @"
            SELECT 
                student_info.Name AS 學生姓名,
                department.DepartmentName AS 科系,
                exam_record.id AS 測驗記錄編號,
                ExamId AS 測驗編號,
                question_banks.id AS 題庫編號,
                question_banks.QuestionBankName AS 題庫名稱,
                subject.SubjectName AS 科目名稱,
                question_level_id_map.Descript AS 難易程度,
                examtype_id_map.Descript AS 測驗類型,
                question_banks.QuestionCount AS 題目總數,
                question_banks.TestTime AS 測驗總時間,
                totalScore AS 總分,
                exam_record.CreateTime AS 測驗完成時間
            FROM
                exam_record
                    LEFT JOIN
                examtype_id_map ON exam_record.ExamTypeId = examtype_id_map.id
                    LEFT JOIN
                exams ON exam_record.ExamId = exams.id
                    LEFT JOIN
                question_banks ON question_banks.id = exams.QuestionBankId
                    LEFT JOIN
                subject ON question_banks.SubjectId = subject.id
                    LEFT JOIN
                question_level_id_map ON question_banks.Level = question_level_id_map.id
                    LEFT JOIN
                student_info ON exam_record.StuId = student_info.id
                    LEFT JOIN
                department ON student_info.DepartmentId = department.id
            ";


            // The Chinese aliases above become the keys of each row object in the JSON Data array.
            DataTable DT = DB_Tool.Select_DataTable(sql);

            return JsonConvert.SerializeObject(new { Success = true, Msg = String.Empty, Data = DT }, Formatting.Indented);
            
        }

        /// <summary>
        /// 看學生作答紀錄的每一題的詳細內容
        /// </summary>
        private string ShowExamResultDetail()
        {
            // All work is delegated to the shared routine; this handler adds only its own login
            // and permission check in front of it.
            return Common_Tool.ShowExamResultDetail();
        }

        /// <summary>
        /// False, so each request gets its own handler instance and its own Request/Response
        /// fields.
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
