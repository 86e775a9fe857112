/*
 * Acts as one browser against the running site: each instance owns an HttpClient with its own
 * cookie jar, so a Login call signs in only that instance. Post sends alternating name/value pairs
 * as a form and parses the JSON reply. The static helpers chain together: NewStudent signs in a
 * throwaway teacher to create an account, and Student logs in using the account name as the
 * password. The New* instance helpers must be called on a teacher Site. They read the created row
 * back by a unique NewName value, and StoredPwd queries the database directly.
 */
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;

namespace BELTENIA.Tests
{
    /// <summary>
    /// 一位使用者的瀏覽器: 對執行中的網站 (scripts/test.sh 所啟動) 送出請求並保留 Cookie。
    /// </summary>
    public class Site
    {
        /// <summary>
        /// Relative paths resolve against this base, so a value without a trailing slash would drop
        /// its last path segment.
        /// </summary>
        public static readonly string Url = Environment.GetEnvironmentVariable("BELTENIA_URL") ?? "http://127.0.0.1:8080/";

        /// <summary>
        /// Redirects are not followed, so tests can inspect 302 responses. The cookie container
        /// keeps the session cookie between calls.
        /// </summary>
        private readonly HttpClient http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false }) { BaseAddress = new Uri(Url) };

        /// <summary>以表單 (名稱, 值, 名稱, 值 …) 呼叫 api，回傳 JSON</summary>
        public JToken Post(string path, params object[] form)
        {
            var fields = new List<KeyValuePair<string, string>>();
            // Needs an even count; an odd one throws on the missing value. Values go through
            // Convert.ToString, so for example the int 1 is sent as "1".
            for (int i = 0; i < form.Length; i += 2)
            {
                fields.Add(new KeyValuePair<string, string>((string)form[i], Convert.ToString(form[i + 1])));
            }
            var response = http.PostAsync(path, new FormUrlEncodedContent(fields)).Result;
            // Every reply must be JSON; an HTML or empty body makes JToken.Parse throw.
            return JToken.Parse(response.Content.ReadAsStringAsync().Result);
        }

        public HttpResponseMessage Get(string path)
        {
            return http.GetAsync(path).Result;
        }

        public JToken Login(string Acct, string Pwd, int UserType)
        {
            return Post("api/_Login.ashx?Method=LoginCheck", "Acct", Acct, "Pwd", Pwd, "UserType", UserType);
        }

        public static Site Teacher()
        {
            var site = new Site();
            // The login result is ignored, so failed credentials give back an anonymous Site
            // instead of an error.
            site.Login("teacher", "teacher", 1);
            return site;
        }

        /// <summary>由老師新增一位學生，回傳其帳號 (密碼與帳號相同)</summary>
        public static string NewStudent()
        {
            string acct = NewName("stu");
            // The password equals the account name, which is what Student relies on when it logs
            // in.
            Teacher().Post("api/_CreateStudent.ashx?Method=AddStudent", "Acct", acct, "Pwd", acct, "Name", "學生" + acct, "Department", 1);
            return acct;
        }

        public static Site Student(string acct)
        {
            var site = new Site();
            site.Login(acct, acct, 2);
            return site;
        }

        /// <summary>老師查出學生編號</summary>
        public int StudentId(string acct)
        {
            // Single throws unless exactly one row has this account. A non-teacher session gets an
            // error reply that has no rows.
            return (int)Post("api/_ExamGroupManagement.ashx?Method=GetStuList")["Data"].Single(r => (string)r["帳號"] == acct)["學生編號"];
        }

        /// <summary>老師新增一個科目，回傳科目代碼</summary>
        public int NewSubject()
        {
            string name = NewName("科目");
            Post("api/_SubjectManagement.ashx?Method=CreateSubject", "SubjectName", name);
            // The subject is found again by its random name, and its code is read from that list
            // row.
            return (int)Post("api/_SubjectManagement.ashx?Method=GetDataList")["Data"].Single(r => (string)r["科目名稱"] == name)["科目代碼"];
        }

        /// <summary>老師新增一題，回傳題目編號</summary>
        public int NewQuestion(int SubjectId, int Level, string Ans)
        {
            string question = NewName("題目");
            Post("api/_QuestionManagement.ashx?Method=CreateQuestion", "Question", question, "Ans", Ans, "Level", Level, "SubjectId", SubjectId);
            return (int)Post("api/_QuestionManagement.ashx?Method=GetDataList")["Data"].Single(r => (string)r["問題"] == question)["題目編號"];
        }

        /// <summary>老師新增一個題庫，回傳題庫編號 (失敗時回傳 ErrMsg 於 error)</summary>
        public int NewBank(int SubjectId, int Level, int QuestionCount, out string error)
        {
            string name = NewName("題庫");
            error = (string)Post("api/_QuestionBankManagement.ashx?Method=CreateQuestionBank", "QuestionBankName", name, "SubjectId", SubjectId, "Level", Level, "TestTime", 30, "QuestionCount", QuestionCount)["ErrMsg"];
            // SingleOrDefault lets a refused creation return -1, with the reason left in error,
            // instead of throwing.
            var row = Post("api/_QuestionBankManagement.ashx?Method=GetDataList")["Data"].SingleOrDefault(r => (string)r["題庫名稱"] == name);
            return row == null ? -1 : (int)row["題庫編號"];
        }

        /// <summary>老師新增一個測驗，回傳測驗編號</summary>
        public int NewExam(int QBId, int ExamTypeId, string StuIds)
        {
            Post("api/_ExamGroupManagement.ashx?Method=CreateExam", "QBId", QBId, "ExamTypeId", ExamTypeId, "StuIds", StuIds);
            // Takes the last matching row, so when several exams share a bank, this relies on the
            // list order putting the new exam last.
            return (int)Post("api/_ExamGroupManagement.ashx?Method=GetExamList")["Data"].Last(r => (int)r["題庫編號"] == QBId)["測驗編號"];
        }

        /// <summary>資料庫中此帳號的 account.Pwd</summary>
        public static string StoredPwd(string Acct)
        {
            using (var conn = new MySqlConnection("Server=127.0.0.1;Database=beltenia;Uid=beltenia;Pwd=beltenia;SslMode=None"))
            using (var cmd = new MySqlCommand("SELECT Pwd FROM account WHERE Acct = @Acct", conn))
            {
                conn.Open();
                cmd.Parameters.AddWithValue("@Acct", Acct);
                // When no account matches, ExecuteScalar returns null and so does this method.
                return (string)cmd.ExecuteScalar();
            }
        }

        public static string NewName(string prefix)
        {
            // Appends eight hex characters of a new GUID; for example, "stu" becomes an
            // 11-character name. This keeps names unique across runs, so lookups by name find one
            // row.
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
        }
    }
}
