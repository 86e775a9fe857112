/*
 * Serves JSON for maintaining question banks: it lists banks, subjects, levels and bank ids, loads
 * one bank, and creates or updates a bank. A bank is a named selection of questions for one
 * subject and level. Create and update both validate the form through CheckInputData, then call
 * GetQIds to draw QuestionCount distinct random question ids and store them as one comma-joined
 * string. CheckInputData's count query uses the same subject and level filter as GetQIds, and it
 * must run first, because GetQIds loops until it has collected that many distinct ids. Access
 * requires a login and permission for QuestionBankManagement.aspx.
 */
using BELTENIA.DTO;
using BELTENIA.Utility;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;

namespace BELTENIA.api
{
    /// <summary>
    /// _QuestionBankManagement 的摘要描述
    /// </summary>
    public class _QuestionBankManagement : IHttpHandler, System.Web.SessionState.IRequiresSessionState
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

            // Response.End stops the request after the logout reply, so none of the methods below
            // run without both login and permission.
            if (Valid_Tool.CheckLoginState() == false || Valid_Tool.CheckAccessPermission("QuestionBankManagement.aspx") == false)
            {
                strJson = JsonConvert.SerializeObject(new { IsSuccess = false, ErrMsg = "logout", Data = string.Empty }, Formatting.Indented);
                Response.Write(strJson);
                Response.End();
            }

            // Unknown Method values leave strJson empty, and an empty body is sent.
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
                case "GetQuestionBankIdList":
                    strJson = GetQuestionBankIdList();
                    break;
                case "GetQuestionBankInfo":
                    strJson = GetQuestionBankInfo();
                    break;
                case "CreateQuestionBank":
                    strJson = CreateQuestionBank();
                    break;
                case "UpdateQuestionBank":
                    strJson = UpdateQuestionBank();
                    break;
            }

            Response.Write(strJson);
        }

        private string GetDataList()
        {
            // The left joins keep banks whose subject or level has no matching row, and those
            // names come back null. QuestionIds is returned as the stored comma-joined string.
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

        /// <summary>
        /// Subject and level lists come from Common_Tool, which already returns the finished JSON
        /// string.
        /// </summary>
        private string GetSubjectList()
        {
            return Common_Tool.GetSubjectList();
        }

        private string GetLevelList()
        {
            return Common_Tool.GetLevelList();
        }

        private string GetQuestionBankIdList()
        {
            string strSql = @"SELECT id FROM question_banks";

            DataTable dt = DB_Tool.Select_DataTable(strSql);

            string strJson = JsonConvert.SerializeObject(new { IsSuccess = true, ErrMsg = string.Empty, Data = dt }, Formatting.Indented);
            return strJson;
        }

        private string GetQuestionBankInfo()
        {
            // The id is passed to the query as text, and a blank field becomes an empty string
            // before the lookup.
            var QBId = string.IsNullOrWhiteSpace(Request.Form["QBId"]) ? string.Empty : Request.Form["QBId"].ToString();
            var strSql = "SELECT * FROM question_banks where id = @QBId";

            var p = new
            {
                QBId = QBId
            };

            question_banks data = DB_Tool.Select_Single<question_banks>(strSql, p);

            // A missing row gives IsSuccess false with a message; a found row is serialized whole
            // as Data.
            if (data == null)
            {
                string strErrJason = JsonConvert.SerializeObject(new { IsSuccess = false, ErrMsg = "查無此題庫", Data = string.Empty }, Formatting.Indented);
                return strErrJason;
            }

            string strJason = JsonConvert.SerializeObject(new { IsSuccess = true, ErrMsg = string.Empty, Data = data }, Formatting.Indented);
            return strJason;
        }

        /// <summary>
        /// Counts questions with the given subject and level and reports whether there are at least
        /// QuestionCount of them. With 5 such questions, a count of 5 passes and 6 fails. A
        /// negative count, such as -1 from a blank field, always passes here because count(*) is
        /// never below zero; CheckInputData reports it separately.
        /// </summary>
        private bool IsQuestionCountEnough(int SubjectId, int Level, int QuestionCount)
        {
            var strSql = @"SELECT count(*) FROM questions where Level = @Level and SubjectId = @SubjectId;";

            var p = new
            {
                SubjectId = SubjectId,
                Level = Level
            };

            int total = DB_Tool.Select_Single<int>(strSql, p);

            if (total < QuestionCount)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Collects every problem into one newline-ended message, so a single reply can list
        /// several problems. An empty result means the form passed.
        /// </summary>
        private string CheckInputData(string QuestionBankName, int SubjectId, int Level, int QuestionCount)
        {
            string ErrMsg = string.Empty;

            if (QuestionBankName == string.Empty)
            {
                ErrMsg += "題庫名稱未填\n";
            }

            if (QuestionCount < 1)
            {
                ErrMsg += "題目數量需大於0\n";
            }

            // This check also protects GetQIds: its draw loop needs at least QuestionCount
            // matching questions to finish.
            if (IsQuestionCountEnough(SubjectId, Level, QuestionCount) == false)
            {
                ErrMsg += "系統中此條件題目數量不足\n";
            }

            return ErrMsg;
        }

        private string CreateQuestionBank()
        {
            //取得欄位值
            var QuestionBankName = string.IsNullOrWhiteSpace(Request.Form["QuestionBankName"]) ? string.Empty : Request.Form["QuestionBankName"].ToString();
            // Blank numeric fields become -1 instead of being passed to Convert.ToInt32.
            int SubjectId = string.IsNullOrWhiteSpace(Request.Form["SubjectId"]) ? -1 : Convert.ToInt32(Request.Form["SubjectId"]);
            int Level = string.IsNullOrWhiteSpace(Request.Form["Level"]) ? -1 : Convert.ToInt32(Request.Form["Level"]);
            int TestTime = string.IsNullOrWhiteSpace(Request.Form["TestTime"]) ? -1 : Convert.ToInt32(Request.Form["TestTime"]);
            int QuestionCount = string.IsNullOrWhiteSpace(Request.Form["QuestionCount"]) ? -1 : Convert.ToInt32(Request.Form["QuestionCount"]);


            //確認欄位是否符合要求
            string strErrMsg = string.Empty;
            strErrMsg = CheckInputData(QuestionBankName, SubjectId, Level, QuestionCount);
            if (strErrMsg != "")
            {
                string strErrJason = JsonConvert.SerializeObject(new { IsSuccess = false, ErrMsg = strErrMsg, Data = string.Empty }, Formatting.Indented);
                return strErrJason;
            }

            //選題
            List<int> qIdList = GetQIds(SubjectId, Level, QuestionCount);

            //開始新增
            question_banks qb = new question_banks();
            qb.QuestionBankName = QuestionBankName;
            qb.SubjectId = SubjectId;
            qb.Level = Level;
            // Ids are stored in draw order and joined by commas, e.g. [7, 3, 12] becomes "7,3,12".
            qb.QuestionIds = string.Join(",", qIdList);
            qb.TestTime = TestTime;
            qb.QuestionCount = QuestionCount;
            qb.CreateTime = DateTime.Now;

            // Id and UpdateTime are left out of the insert, so the database supplies the id and
            // UpdateTime is not written at creation. UpdateQuestionBank is the only place that
            // sets UpdateTime.
            string sql = DB_Tool.CreateInsertSqlString<question_banks>("question_banks", new List<string>() { "Id", "UpdateTime" });
            int feedback = DB_Tool.Insert_Single(sql, qb);

            // Any result other than 1 from Insert_Single is treated as a failed insert.
            if (feedback != 1)
            {
                string strErrJason = JsonConvert.SerializeObject(new { IsSuccess = false, ErrMsg = "新增失敗", Data = string.Empty }, Formatting.Indented);
                return strErrJason;
            }

            string strJason = JsonConvert.SerializeObject(new { IsSuccess = true, ErrMsg = string.Empty, Data = string.Empty }, Formatting.Indented);
            return strJason;
        }

        /// <summary>
        /// 隨機挑選測驗內容
        /// </summary>
        /// <param name="SubjectId">科目ID</param>
        /// <param name="Level">難易度</param>
        /// <param name="QuestionCount">題目數量</param>
        /// <returns></returns>
        private List<int> GetQIds(int SubjectId, int Level, int QuestionCount)
        {
            //目前題庫中總題數
            string strSql = @"SELECT * FROM questions where Level = @Level and SubjectId = @SubjectId;";

            var p = new
            {
                Level = Level,
                SubjectId = SubjectId
            };

            // Loads every matching question; the random draw below picks from this list by index.
            List<questions> qList = DB_Tool.Select_List<questions>(strSql, p);

            //取得隨機題目，題號以list格式儲存
            Random random = new Random();
            List<int> qIdList = new List<int>();
            // Keeps drawing until QuestionCount distinct ids are collected, dropping repeated
            // picks, so the number of passes varies. Example: from ids 3, 7 and 9 with
            // QuestionCount 2, draws of 7, 7 and 3 give [7, 3]. The loop relies on CheckInputData
            // having confirmed enough matching rows first.
            do
            {
                // random.Next(n) returns a value from 0 to n-1, so any index in qList can be
                // chosen.
                int RandomId = qList[random.Next(qList.Count)].id;

                if (!qIdList.Contains(RandomId))
                {
                    qIdList.Add(RandomId);
                }
            } while (qIdList.Count < QuestionCount);
            return qIdList;
        }

        /// <summary>
        /// Validates the form the same way as CreateQuestionBank, then draws a fresh random set of
        /// question ids. Every update therefore replaces the bank's questions, even when subject,
        /// level and count are unchanged.
        /// </summary>
        private string UpdateQuestionBank()
        {
            //取得欄位值
            int QuestionBankId = string.IsNullOrWhiteSpace(Request.Form["QuestionBankId"]) ? -1 : Convert.ToInt32(Request.Form["QuestionBankId"]);
            var QuestionBankName = string.IsNullOrWhiteSpace(Request.Form["QuestionBankName"]) ? string.Empty : Request.Form["QuestionBankName"].ToString();
            int SubjectId = string.IsNullOrWhiteSpace(Request.Form["SubjectId"]) ? -1 : Convert.ToInt32(Request.Form["SubjectId"]);
            int Level = string.IsNullOrWhiteSpace(Request.Form["Level"]) ? -1 : Convert.ToInt32(Request.Form["Level"]);
            int TestTime = string.IsNullOrWhiteSpace(Request.Form["TestTime"]) ? -1 : Convert.ToInt32(Request.Form["TestTime"]);
            int QuestionCount = string.IsNullOrWhiteSpace(Request.Form["QuestionCount"]) ? -1 : Convert.ToInt32(Request.Form["QuestionCount"]);

            //確認欄位是否符合要求
            string strErrMsg = string.Empty;
            strErrMsg = CheckInputData(QuestionBankName, SubjectId, Level, QuestionCount);
            if (strErrMsg != "")
            {
                string strErrJason = JsonConvert.SerializeObject(new { IsSuccess = false, ErrMsg = strErrMsg, Data = string.Empty }, Formatting.Indented);
                return strErrJason;
            }

            //選題
            List<int> qIdList = GetQIds(SubjectId, Level, QuestionCount);

            //開始更新
            question_banks qb = new question_banks();
            // The row to change is chosen by this id; a blank QuestionBankId arrives here as -1.
            qb.id = QuestionBankId;
            qb.QuestionBankName = QuestionBankName;
            qb.SubjectId = SubjectId;
            qb.Level = Level;
            qb.QuestionIds = string.Join(",", qIdList);
            qb.TestTime = TestTime;
            qb.QuestionCount = QuestionCount;
            qb.UpdateTime = DateTime.Now;

            // CreateTime is not in the SET list, so the creation time keeps its first value while
            // UpdateTime takes the current time.
            var strSql = "update question_banks set QuestionBankName=@QuestionBankName,SubjectId=@SubjectId,Level=@Level,QuestionIds=@QuestionIds,TestTime=@TestTime,QuestionCount=@QuestionCount,UpdateTime=@UpdateTime where id=@id";
            int feedback = DB_Tool.Update(strSql, qb);
            // Any result other than 1 from DB_Tool.Update is reported as an update failure.
            if (feedback != 1)
            {
                string strErrJason = JsonConvert.SerializeObject(new { IsSuccess = false, ErrMsg = "更新失敗", Data = string.Empty }, Formatting.Indented);
                return strErrJason;
            }

            string strJason = JsonConvert.SerializeObject(new { IsSuccess = true, ErrMsg = string.Empty, Data = string.Empty }, Formatting.Indented);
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
