/*
 * Checks a login posted as account, password and user type, and on success records the user in
 * session and returns the page to open next. The account row is looked up by Acct and UserType
 * together, and the posted password is then checked against the stored value by
 * Valid_Tool.CheckPwd. For students, the student_info id is also stored as SID, which the
 * exam-preparation handler reads to find that student's exams.
 */
using BELTENIA.DTO;
using BELTENIA.Enums;
using BELTENIA.Utility;
using Newtonsoft.Json;
using System.Web;

namespace BELTENIA.api
{
    /// <summary>
    /// _Login 的摘要描述
    /// </summary>
    public class _Login : IHttpHandler, System.Web.SessionState.IRequiresSessionState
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
            var Method = Request.QueryString["Method"].ToString();
            string strJson = string.Empty;

            // Only LoginCheck is served; any other Method writes an empty body.
            if (Method == "LoginCheck") //登入帳密檢查
            {
                strJson = LoginCheck();
            }

            Response.Write(strJson);
        }

        private string LoginCheck()
        {
            var Acct = string.IsNullOrWhiteSpace(Request.Form["Acct"]) ? string.Empty : Request.Form["Acct"].ToString();
            var Pwd = string.IsNullOrWhiteSpace(Request.Form["Pwd"]) ? string.Empty : Request.Form["Pwd"].ToString();
            // A blank UserType becomes -1 and is passed to the account query unchanged.
            int UserType = string.IsNullOrWhiteSpace(Request.Form["UserType"]) ? -1 : int.Parse(Request.Form["UserType"].ToString());

            string strSql = @"select * from account where Acct = @Acct and UserType = @UserType";

            var p = new
            {
                Acct = Acct,
                UserType = UserType
            };

            DTO.account a = DB_Tool.Select_Single<DTO.account>(strSql, p);

            //密碼以雜湊存放，取出帳號後再比對密碼
            if (a == null || Valid_Tool.CheckPwd(Pwd, a.Pwd) == false)
            {
                string strErrJason = JsonConvert.SerializeObject(new { IsSuccess = false, ErrMsg = "帳密錯誤", Data = string.Empty }, Formatting.Indented);
                return strErrJason;
            }

            // Session values are written only after both checks pass, so a failed attempt leaves
            // the session untouched.
            _context.Session["IsLogin"] = true;
            _context.Session["UserType"] = a.UserType;
            _context.Session["Acct"] = a.Acct;

            if (a.UserType == (int)UserIdentity.學生) //如果登入的是學生 要先把學生id(不是學號)存進session
            {
                // The id is found by the posted Acct, which already matched a.Acct in the account
                // query above.
                _context.Session["SID"] = GetStuId(Acct);
            }

            string strVal = GetGoToPage(a.UserType);
            string strJason = JsonConvert.SerializeObject(new { IsSuccess = true, ErrMsg = string.Empty, Data = strVal }, Formatting.Indented);
            return strJason;
        }

        /// <summary>
        /// Maps the numeric user type to a start page. Any type other than teacher or student gets
        /// an empty string, which is still returned with IsSuccess true.
        /// </summary>
        private string GetGoToPage(int UserType)
        {
            if (UserType == (int)UserIdentity.老師)
            {
                return "TeacherDefault.aspx";
            }
            else if (UserType == (int)UserIdentity.學生)
            {
                return "StudentDefault.aspx";
            }
            else
            {
                return string.Empty;
            }
        }

        private int GetStuId(string Acct)
        {
            var strSql = "SELECT id FROM student_info where Acct = @Acct;";

            var p = new
            {
                Acct = Acct,
            };

            int data = DB_Tool.Select_Single<int>(strSql, p);
            return data;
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
