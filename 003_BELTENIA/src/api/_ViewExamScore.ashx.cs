/*
 * Student-side JSON handler for a student's own exam results, guarded by a login check only. Based
 * on the Method query value, it lists the exam records whose StuId equals the session SID. It can
 * also return per-question detail through the shared Common_Tool.ShowExamResultDetail, which the
 * teacher score handler also calls. Replies are indented JSON objects with Success, Msg and Data.
 */
using BELTENIA.Utility;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Web;

namespace BELTENIA.api
{
    /// <summary>
    /// 學生 - 觀看分數
    /// </summary>
    public class _ViewExamScore : System.Web.IHttpHandler, System.Web.SessionState.IRequiresSessionState
    {
        /// <summary>
        /// Assigned at the start of ProcessRequest so the private methods can read the request and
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

            // A failed login check writes "logout" and Response.End stops the request before the
            // dispatch.
            if (Valid_Tool.CheckLoginState() == false)
            {
                ResultJsonString = JsonConvert.SerializeObject(new { Success = false, Msg = "logout", Data = string.Empty }, Formatting.Indented);

                Response.Write(ResultJsonString);
                Response.End();
            }


            // An unrecognized Method writes an empty body.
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


        /// <summary>
        /// 看自己的測驗記錄
        /// </summary>
        private string GetExamScoreList()
        {
            // Same columns as the teacher's score list minus student name and department. The
            // WHERE on StuId keeps only the caller's own records, and the LEFT JOINs keep records
            // even when a related row is missing.
            string sql = @"
            SELECT 
                exam_record.id as 測驗記錄編號 ,
                ExamId as 測驗編號,
                question_banks.id as 題庫編號,
                question_banks.QuestionBankName as 題庫名稱,
                subject.SubjectName as 科目名稱,
                question_level_id_map.Descript as 難易程度,
                examtype_id_map.Descript as 測驗類型,
                question_banks.QuestionCount as 題目總數,
                question_banks.TestTime as 測驗總時間,
                totalScore as 總分,
                exam_record.CreateTime as 測驗完成時間
            FROM exam_record
                left join examtype_id_map on exam_record.ExamTypeId = examtype_id_map.id
                left join exams on exam_record.ExamId = exams.id
                left join question_banks on question_banks.id = exams.QuestionBankId
                left join subject on question_banks.SubjectId = subject.id
                left join question_level_id_map on question_banks.Level = question_level_id_map.id
            where exam_record.StuId = @SID;
            ";

            // SID must be present in the session, since ToString is called on it.
            var sqlParam = new
            {
                SID = _context.Session["SID"].ToString()
            };

            DataTable DT = DB_Tool.Select_DataTable(sql, sqlParam);

            return JsonConvert.SerializeObject(new { Success = true, Msg = String.Empty, Data = DT }, Formatting.Indented);
            
        }

        /// <summary>
        /// 看自己作答紀錄的每一題的詳細內容
        /// </summary>
        private string ShowExamResultDetail()
        {
            // Delegated unchanged to the shared routine; this handler contributes only the login
            // check.
            return Common_Tool.ShowExamResultDetail();
        }

        /// <summary>
        /// False, so a new handler is created for each request.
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
