/*
 * Serves JSON for maintaining single questions: it lists questions with their level and subject
 * names, lists ids, subjects and levels, loads one question, and creates or updates one. Create
 * and update read the form, turning blank numeric fields into -1 and blank text into an empty
 * string. Both check only the question text through CheckInputData before writing. Both pass
 * anonymous parameter objects, send their statement through DB_Tool.Insert_Single, and need a
 * result of 1 to report success. Access requires a login and permission for
 * QuestionManagement.aspx.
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
    /// _QuestionManagement 的摘要描述
    /// </summary>
    public class _QuestionManagement : IHttpHandler, System.Web.SessionState.IRequiresSessionState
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
            // Response.End ends the request after the logout reply, so the dispatch below never
            // runs for a user who fails either check.
            if (Valid_Tool.CheckLoginState() == false || Valid_Tool.CheckAccessPermission("QuestionManagement.aspx") == false)
            {
                strJson = JsonConvert.SerializeObject(new { IsSuccess = false, ErrMsg = "logout", Data = string.Empty }, Formatting.Indented);
                Response.Write(strJson);
                Response.End();
            }

            // An unmatched Method leaves strJson empty, and that empty body is still written.
            switch (Request.QueryString["Method"].ToString().Trim())
            {
                case "GetDataList":
                    strJson = GetDataList();
                    break;
                case "GetSubjectList":
                    strJson = GetSubjectList();
                    break;
                case "GetLevelList":
                    strJson = GetLevelList();
                    break;
                case "GetQuestionIdList":
                    strJson = GetQuestionIdList();
                    break;
                case "CreateQuestion":
                    strJson = CreateQuestion();
                    break;
                case "GetQuestionInfo":
                    strJson = GetQuestionInfo();
                    break;
                case "UpdateQuestion":
                    strJson = UpdateQuestion();
                    break;
            }

            Response.Write(strJson);
        }

        private string GetDataList()
        {
            // The left joins keep questions whose level or subject id has no row in the lookup
            // tables, and those names come back null.
            string strSql = @"
            SELECT 
                questions.id 題目編號,
                Question AS 問題,
                Ans AS 答案,
                question_level_id_map.Descript AS 難易度,
                subject.SubjectName AS 科目名稱
            FROM
                questions
                    LEFT JOIN
                question_level_id_map ON questions.Level = question_level_id_map.id
                    LEFT JOIN
                subject ON questions.SubjectId = subject.id;
            ";

            DataTable dt = DB_Tool.Select_DataTable(strSql);

            string strJson = JsonConvert.SerializeObject(new { IsSuccess = true, ErrMsg = string.Empty, Data = dt }, Formatting.Indented);
            return strJson;
        }

        /// <summary>
        /// Uses the same Common_Tool lists as the question-bank handler and returns them unchanged
        /// as JSON text.
        /// </summary>
        private string GetSubjectList()
        {
            return Common_Tool.GetSubjectList();
        }

        private string GetLevelList()
        {
            return Common_Tool.GetLevelList();
        }

        private string GetQuestionIdList()
        {
            string strSql = @"SELECT id FROM questions;";

            DataTable dt = DB_Tool.Select_DataTable(strSql);

            string strJson = JsonConvert.SerializeObject(new { IsSuccess = true, ErrMsg = string.Empty, Data = dt }, Formatting.Indented);
            return strJson;
        }

        /// <summary>
        /// Question is never null here because both callers map blank input to an empty string, so
        /// reading Length does not throw. Length counts UTF-16 characters: 100 passes and 101 adds
        /// the second message. Both messages can never appear together, since an empty string has
        /// length 0.
        /// </summary>
        private string CheckInputData(string Question)
        {
            string strErrMsg = string.Empty;

            if (Question == string.Empty)
            {
                strErrMsg += "題目未填\n";
            }

            if (Question.Length > 100)
            {
                strErrMsg += "題目超過100字\n";
            }

            return strErrMsg;
        }

        private string CreateQuestion()
        {
            //取得欄位值
            string Question = string.IsNullOrWhiteSpace(Request.Form["Question"]) ? string.Empty : Request.Form["Question"].ToString();
            // Ans, Level and SubjectId are not checked; blank values reach the database as an
            // empty string or -1.
            string Ans = string.IsNullOrWhiteSpace(Request.Form["Ans"]) ? string.Empty : Request.Form["Ans"].ToString();
            int Level = string.IsNullOrWhiteSpace(Request.Form["Level"]) ? -1 : Convert.ToInt32(Request.Form["Level"]);
            int SubjectId = string.IsNullOrWhiteSpace(Request.Form["SubjectId"]) ? -1 : Convert.ToInt32(Request.Form["SubjectId"]);

            //確認欄位是否符合要求
            string strErrMsg = string.Empty;
            strErrMsg = CheckInputData(Question);
            if (strErrMsg != "")
            {
                string strErrJason = JsonConvert.SerializeObject(new { IsSuccess = false, ErrMsg = strErrMsg, Data = string.Empty }, Formatting.Indented);
                return strErrJason;
            }

            //開始新增
            object p = new
            {
                Question = Question,
                Ans = Ans,
                Level = Level,
                SubjectId = SubjectId
            };

            // id is left out so the database assigns it, and the values come from the anonymous
            // object p.
            var strSql = DB_Tool.CreateInsertSqlString<questions>("questions", new List<string>() { "id" });
            int feedback = DB_Tool.Insert_Single(strSql, p);

            // Any result other than 1 is reported as a failed insert.
            if (feedback != 1)
            {
                string strErrJason = JsonConvert.SerializeObject(new { IsSuccess = false, ErrMsg = "新增失敗", Data = string.Empty }, Formatting.Indented);
                return strErrJason;
            }

            string strJason = JsonConvert.SerializeObject(new { IsSuccess = true, ErrMsg = string.Empty, Data = string.Empty }, Formatting.Indented);
            return strJason;
        }

        private string GetQuestionInfo()
        {
            // The id stays text here; a blank field is sent as an empty string, and if no row is
            // found the not-found reply is returned.
            var QId = string.IsNullOrWhiteSpace(Request.Form["QId"]) ? string.Empty : Request.Form["QId"].ToString();
            var strSql = "SELECT * FROM questions where id = @QId";

            var p = new
            {
                QId = QId
            };

            questions data = DB_Tool.Select_Single<questions>(strSql, p);

            // A missing row gives IsSuccess false with a message; a found row is serialized whole
            // as Data.
            if (data == null)
            {
                string strErrJason = JsonConvert.SerializeObject(new { IsSuccess = false, ErrMsg = "查無此題目", Data = string.Empty }, Formatting.Indented);
                return strErrJason;
            }

            string strJason = JsonConvert.SerializeObject(new { IsSuccess = true, ErrMsg = string.Empty, Data = data }, Formatting.Indented);
            return strJason;
        }

        /// <summary>
        /// Unlike GetQuestionInfo, this method parses QId as an int, and a blank field becomes -1.
        /// The WHERE clause selects the row to change by that value.
        /// </summary>
        private string UpdateQuestion()
        {
            //取得欄位值
            int QId = string.IsNullOrWhiteSpace(Request.Form["QId"]) ? -1 : Convert.ToInt32(Request.Form["QId"]);
            string Question = string.IsNullOrWhiteSpace(Request.Form["Question"]) ? string.Empty : Request.Form["Question"].ToString();
            string Ans = string.IsNullOrWhiteSpace(Request.Form["Ans"]) ? string.Empty : Request.Form["Ans"].ToString();
            int Level = string.IsNullOrWhiteSpace(Request.Form["Level"]) ? -1 : Convert.ToInt32(Request.Form["Level"]);
            int SubjectId = string.IsNullOrWhiteSpace(Request.Form["SubjectId"]) ? -1 : Convert.ToInt32(Request.Form["SubjectId"]);

            //確認欄位是否符合要求
            string strErrMsg = string.Empty;
            strErrMsg = CheckInputData(Question);
            if (strErrMsg != "")
            {
                string strErrJason = JsonConvert.SerializeObject(new { IsSuccess = false, ErrMsg = strErrMsg, Data = string.Empty }, Formatting.Indented);
                return strErrJason;
            }

            //開始更新
            object p = new
            {
                Question = Question,
                Ans = Ans,
                Level = Level,
                SubjectId = SubjectId,
                QId = QId
            };

            // The UPDATE runs through Insert_Single with p's QId as the key, and the result must
            // be exactly 1 for success.
            var strSql = "update questions set Question=@Question, Ans=@Ans, Level=@Level, SubjectId=@SubjectId where id=@QId;";
            int feedback = DB_Tool.Insert_Single(strSql, p);
            if (feedback != 1)
            {
                string strErrJason = JsonConvert.SerializeObject(new { IsSuccess = false, ErrMsg = "更新失敗", Data = string.Empty }, Formatting.Indented);
                return strErrJason;
            }

            string strJason = JsonConvert.SerializeObject(new { IsSuccess = true, ErrMsg = string.Empty, Data = "" }, Formatting.Indented);
            return strJason;
        }
        /// <summary>
        /// False gives each request its own handler, which the per-request Request, Response and
        /// _context properties depend on.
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
