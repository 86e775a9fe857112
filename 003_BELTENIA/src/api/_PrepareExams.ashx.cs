/*
 * Lists the exams that are assigned to the logged-in student and are still open to them. It first
 * loads every exams row and keeps those whose comma-separated StuIds contains the session SID. It
 * then runs a joined query limited to those ids, which adds bank, subject, level and type details.
 * An exam is left out when exam_record already holds a row for this student with ExamTypeId 2.
 */
using BELTENIA.DTO;
using BELTENIA.Utility;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;

namespace BELTENIA.api
{
    /// <summary>
    /// _PrepareExams 的摘要描述
    /// </summary>
    public class _PrepareExams : IHttpHandler, System.Web.SessionState.IRequiresSessionState
    {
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

            // Only login is checked here, with no page permission. Response.End ends the request
            // after the logout reply.
            if (Valid_Tool.CheckLoginState() == false)
            {
                strJson = JsonConvert.SerializeObject(new { IsSuccess = false, ErrMsg = "logout", Data = string.Empty }, Formatting.Indented);
                Response.Write(strJson);
                Response.End();
            }

            string Method = Request.QueryString["Method"].ToString().Trim();

            if (Method == "GetPrepareExamsList")
            {
                strJson = GetPrepareExamsList();
            }

            Response.Write(strJson);
        }

        private string GetPrepareExamsList()
        {
            // SID is put in session at login for students only. It is read as text so it can be
            // compared with the split StuIds parts.
            string SID = _context.Session["SID"].ToString();

            // Splitting makes the match exact per id: for SID "2", StuIds "12,2,5" matches through
            // its second part, while "12,25" does not match.
            List<int> examIdList = DB_Tool.Select_List<exams>("SELECT * FROM exams")
                                           .Where(e => e.StuIds.Split(',').Contains(SID))
                                           .Select(e => e.id)
                                           .ToList();

            // Both the IN filter and the subquery use examIdList. The result is the student's
            // exams minus those that have an exam_record row for this StuId with ExamTypeId 2;
            // records of other types do not hide an exam.
            string strSql = @"
            SELECT 
                exams.id AS 測驗編號,
                QuestionBankId AS 題庫編號,
                QuestionBankName AS 題庫名稱,
                subject.SubjectName AS 科目名稱,
                question_level_id_map.Descript AS 測驗難度,
                examtype_id_map.Descript AS 測驗類型,
                question_banks.TestTime as 測驗總時間,
                question_banks.QuestionCount as 測驗總題數,
                exams.CreateTime AS 教師建立測驗時間
            FROM
                exams
                    LEFT JOIN
                question_banks ON exams.QuestionBankId = question_banks.id
                    LEFT JOIN
                examtype_id_map ON exams.ExamTypeId = examtype_id_map.id
                    LEFT JOIN
                subject ON question_banks.SubjectId = subject.id
                    LEFT JOIN
                question_level_id_map ON question_banks.Level = question_level_id_map.id
            WHERE exams.id IN @examIdList 
            and exams.id not in (SELECT exam_record.ExamId FROM exam_record where exam_record.ExamId in @examIdList and StuId = @SID and ExamTypeId = 2)
            ";


            var p = new
            {
                examIdList = examIdList,
                SID = SID
            };

            DataTable dt = DB_Tool.Select_DataTable(strSql, p);

            string strJson = JsonConvert.SerializeObject(new { IsSuccess = true, ErrMsg = string.Empty, Data = dt }, Formatting.Indented);
            return strJson;
        }

        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
