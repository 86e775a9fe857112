/*
 * Serves the exam-taking screen through three actions selected by the Method query value.
 * GetExamSummary describes one exam, GetQuestionList returns its questions without answers, and
 * SubminExam grades a submission and stores an exam_record. Each action reads ExamId from the form
 * and passes it through CheckInputData first. Replies are JSON objects with status, msgTxt and
 * obj, and a session that is not logged in gets msgTxt "logout".
 */
using BELTENIA.DTO;
using BELTENIA.Utility;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace BELTENIA.api
{
    /// <summary>
    /// _ActualExam 的摘要描述
    /// </summary>
    public class _ActualExam : IHttpHandler, System.Web.SessionState.IRequiresSessionState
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

            //確保已經登入的狀態下才會執行動作
            if (!Valid_Tool.CheckLoginState())
            {
                jsonTxt = JsonConvert.SerializeObject(new { status = false, msgTxt = "logout", obj = string.Empty }, Formatting.Indented);
                Response.Write(jsonTxt);
                // Ending here keeps the action code from running for a session that is not logged
                // in.
                Response.End();
            }


            // Method names must match exactly after trimming, including the spelling SubminExam;
            // an unmatched name writes an empty body.
            switch (Request.QueryString["Method"].ToString().Trim())
            {
                case "GetExamSummary":
                    jsonTxt = GetExamSummary();
                    break;
                case "GetQuestionList":
                    jsonTxt = GetQuestionList();
                    break;
                case "SubminExam":
                    jsonTxt = SubminExam();
                    break;

            }

            Response.Write(jsonTxt);

        }

        private string GetQuestionList()
        {
            // A blank ExamId becomes -1, which CheckInputData rejects.
            int ExamId = string.IsNullOrWhiteSpace(Request.Form["ExamId"]) ? -1 : Convert.ToInt32(Request.Form["ExamId"]);
            string errorMsg = string.Empty;


            errorMsg = CheckInputData(ExamId);
            if (errorMsg != "")
            {
                return JsonConvert.SerializeObject(new { status = false, msgTxt = errorMsg, obj = string.Empty }, Formatting.Indented);
            }

            // Two-step lookup: from the exam to its QuestionBankId, then to that bank's
            // comma-separated QuestionIds, e.g. "3,7,12", which the split below turns into three
            // ids.
            string qidArrStr = DB_Tool.Select_Single<string>(@"
            SELECT QuestionIds FROM question_banks
            where id = (SELECT QuestionBankId FROM exams where exams.id = @ExamId);
            ", new { ExamId = ExamId });


            List<string> questionIds = qidArrStr.Split(',').ToList();

            // Only id and Question are selected, under display aliases that become the JSON keys,
            // so the Ans column never reaches the client.
            var dt = DB_Tool.Select_DataTable(@"SELECT id AS 題目編號, Question AS 題目內容 FROM questions where id in @QuestionIds;", new { QuestionIds = questionIds });

            return JsonConvert.SerializeObject(new { status = true, msgTxt = string.Empty, obj = dt }, Formatting.Indented);

        }

        /// <summary>
        /// Returns an empty string when ExamId is usable, otherwise one or more lines of error
        /// text; callers treat any non-empty result as a rejection.
        /// </summary>
        private string CheckInputData(int ExamId)
        {
            string msgTxt = string.Empty;

            if (ExamId == -1)
            {
                msgTxt += "不合法的存取\n";
            }

            {
                // The existence test runs even after the -1 check fails, so the same message can
                // appear twice; EXISTS yields 1 or 0.
                var sql = $@"SELECT EXISTS(SELECT * FROM exams WHERE id = @ExamId);";
                if (DB_Tool.Select_Single<int>(sql, new { ExamId = ExamId }) == 0)
                {
                    msgTxt += "不合法的存取\n";
                }
            }

            return msgTxt;
        }

        private string GetExamSummary()
        {
            int ExamId = string.IsNullOrWhiteSpace(Request.Form["ExamId"]) ? -1 : Convert.ToInt32(Request.Form["ExamId"]);
            string errorMsg = string.Empty;

            errorMsg = CheckInputData(ExamId);
            if (errorMsg != "")
            {
                return JsonConvert.SerializeObject(new { status = false, msgTxt = errorMsg, obj = string.Empty }, Formatting.Indented);
            }

            // The LEFT JOINs keep the exam row even when its bank, type, subject or level lookup
            // has no match, leaving those columns null; the aliases are the keys the client sees.
            var selectSql = $@"
            SELECT 
                exams.id AS 測驗編號,
                QuestionBankId AS 題庫編號,
                QuestionBankName AS 題庫名稱,
                subject.SubjectName AS 科目名稱,
                question_level_id_map.Descript AS 測驗難度,
                examtype_id_map.Descript AS 測驗類型,
                question_banks.TestTime AS 測驗總時間,
                question_banks.QuestionCount AS 測驗總題數,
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
            WHERE
                exams.id = @ExamId
            ";

            var param = new { ExamId = ExamId };
            // Filtering on exams.id gives the row for this exam, and the DataTable serializes as
            // an array of row objects.
            var dt = DB_Tool.Select_DataTable(selectSql, param);


            return JsonConvert.SerializeObject(new { status = true, msgTxt = string.Empty, obj = dt }, Formatting.Indented);
        }

        /// <summary>
        /// One submitted answer; the Pairs form field holds a JSON array of these, e.g.
        /// [{"QId":7,"UserAns":"B"}].
        /// </summary>
        class Pairs
        {
            public int QId { get; set; }
            public string UserAns { get; set; }
        }

        private string SubminExam()
        {
            //提交考卷的 api
            //功能是負責 1. 計算成績 2. 新增測驗紀錄

            int ExamId = string.IsNullOrWhiteSpace(Request.Form["ExamId"]) ? -1 : Convert.ToInt32(Request.Form["ExamId"]);
            // A blank Pairs becomes an empty string, which deserializes to null and is replaced by
            // an empty list, so every question is then graded as unanswered.
            string pairs = string.IsNullOrWhiteSpace(Request.Form["Pairs"]) ? string.Empty : Request.Form["Pairs"].ToString();
            string errorMsg = string.Empty;

            errorMsg = CheckInputData(ExamId);
            if (errorMsg != "")
            {
                return JsonConvert.SerializeObject(new { status = false, msgTxt = errorMsg, obj = string.Empty }, Formatting.Indented);
            }

            //剛測驗作答訊息
            var counHelper = JsonConvert.DeserializeObject<List<Pairs>>(pairs) ?? new List<Pairs>();

            //取得此測驗的所有題目編號 (成績以測驗的每一題計算，不是只算有作答的題目)
            var pids = DB_Tool.Select_Single<string>(@"
            SELECT QuestionIds FROM question_banks
            where id = (SELECT QuestionBankId FROM exams where exams.id = @ExamId);
            ", new { ExamId = ExamId }).Split(',').ToList();

            //取得試題
            var questions = DB_Tool.Select_List<questions>("SELECT * FROM questions where id IN @qidList", new { qidList = pids });

            //比對每題的作答是否正確 (沒有作答的題目算答錯)
            var examResults = questions.GroupJoin(counHelper,
                q => q.id,
                p => p.QId,
                (q, ps) => new ExamResult
                {
                    QId = q.id,
                    correctAns = q.Ans,
                    userAns = ps.Select(p => p.UserAns).FirstOrDefault(),
                    IsRight = ps.Select(p => p.UserAns).FirstOrDefault() == q.Ans ? 1 : 0
                }
            ).ToList();


            // The GroupJoin above yields one result per question of the exam. Unanswered questions
            // have a null userAns and count as wrong, and for a repeated QId only the first answer
            // is used. An answer must equal Ans exactly to count.
            int rc = examResults.Where(x => x.userAns == x.correctAns).Count();

            // Integer percentage, truncated: 7 right out of 9 gives 700 / 9 = 77.
            int score = 100 * rc / examResults.Count();

            //新增測驗紀錄
            string Insert_sql = DB_Tool.CreateInsertSqlString<exam_record>("exam_record", new List<string>() { "id" });

            var newExam_record = new exam_record();

            // The student id comes from the session key SID, not from the form.
            newExam_record.StuId = Convert.ToInt32(_context.Session["SID"]);
            newExam_record.ExamId = ExamId;
            // Stores every per-question result as JSON, including the correct answers.
            newExam_record.ExamResult = JsonConvert.SerializeObject(examResults);
            newExam_record.totalScore = score;
            // The exam type is read again from exams, so the record carries the type of the exam
            // definition.
            newExam_record.ExamTypeId = DB_Tool.Select_Single<int>("SELECT ExamTypeId FROM exams where id = @ExamId", new { ExamId = ExamId });
            newExam_record.CreateTime = DateTime.Now;

            var rtnT = DB_Tool.Insert_Single(Insert_sql, newExam_record);

            // Any affected-row count other than one is reported as a failed insert.
            if (rtnT != 1)
            {
                return JsonConvert.SerializeObject(new { status = false, msgTxt = "新增失敗", obj = string.Empty }, Formatting.Indented);
            }

            return JsonConvert.SerializeObject(new { status = true, msgTxt = string.Empty, obj = string.Empty }, Formatting.Indented);
        }


        public bool IsReusable
        {
            get
            {
                // False because the Request, Response and _context fields hold one request's
                // objects.
                return false;
            }
        }
    }
}
