/*
 * Returns the navigation menu for the page named in the posted pageName, as a JSON array of url
 * and text items. ProcessRequest answers "[]" when pageName is missing, when the page is
 * index.aspx, Login.aspx or Logout.aspx, or when no one is logged in. Otherwise it picks entries
 * by the session's UserType and always ends the list with Logout.
 */
using BELTENIA.Enums;
using BELTENIA.Utility;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace BELTENIA.api
{
    /// <summary>
    /// CreateMasterPage 的摘要描述
    /// </summary>
    public class CreateMasterPage : IHttpHandler, System.Web.SessionState.IRequiresSessionState
    {
        //以下是建立 MasterPage的方法
        //先檢查 Request.From["pageName"]是否為 null
        //再來檢查頁面是否為 index.aspx Login.aspx Logout.aspx
        //接著最主要要檢查是否在已登入的情況下呼叫到 MasterPage
        //如果上面的隱晦都沒有發生
        //取得 Session["UserType"]) 並且依此產生選單內容變數 masterPageTxt
        //最後將取得 masterPageTxt變數使用 Response.Write來回傳給 HTTP Request要求端

        private System.Web.HttpRequest Request;
        /// <summary>
        /// Request, Response and _context hold the current request's objects; they are set at the
        /// start of ProcessRequest before any other code reads them.
        /// </summary>
        private System.Web.HttpResponse Response;
        private HttpContext _context;

        public void ProcessRequest(HttpContext context)
        {
            Request = context.Request;
            Response = context.Response;
            _context = context;
            Response.ContentType = "application/json";

            string rtnStr = "[]";

            if (Request.Form["pageName"] == null)
            {
                //如果有人是直接存取到此 API的話 會因為少了呼叫的網頁名稱 就回傳 "[]"
                Response.Write(rtnStr);
                // Response.End stops the request here; without it, the ToString call below would
                // run on a null value.
                Response.End();
            }


            string pageName = Request.Form["pageName"].ToString();

            //如果頁面名字是 index.aspx Login.aspx Logout.aspx 則回傳 "[]" 來讓網頁的 javascript 指定產生是一個空的Menu選單清單
            if (new string[] { "index.aspx", "Login.aspx", "Logout.aspx" }.Contains(pageName))
            {
                Response.Write(rtnStr);
                Response.End();
            }

            //確保已經登入的狀態下才會呼叫到 MasterPage
            if (!Valid_Tool.CheckLoginState())
            {
                Response.Write(rtnStr);
                Response.End();
            }

            // A missing UserType converts to 0; any value other than the student or teacher codes
            // yields a menu that holds only Logout.
            int userType = Convert.ToInt32(_context.Session["UserType"]);

            System.Collections.Generic.List<MasterPageItem> items = new System.Collections.Generic.List<MasterPageItem>();

            //使用者為學生的選單列表內容
            if (userType == (int)UserIdentity.學生)
            {
                items.Add(new MasterPageItem { url = "StudentDefault.aspx", text = "學生首頁" });
                items.Add(new MasterPageItem { url = "PrepareExams.aspx", text = "待測驗列表" });
                items.Add(new MasterPageItem { url = "ViewExamScore.aspx", text = "檢視測驗成績" });
                items.Add(new MasterPageItem { url = "UpdateStudentPersonalData.aspx", text = "更新學生個人資料" });
            }
            //使用者為老師的選單列表內容
            else if (userType == (int)UserIdentity.老師)
            {
                items.Add(new MasterPageItem { url = "TeacherDefault.aspx", text = "教師首頁" });
                items.Add(new MasterPageItem { url = "CreateStudent.aspx", text = "新增學生" });
                items.Add(new MasterPageItem { url = "ViewStudentList.aspx", text = "檢視 / 管理 學生列表" });
                items.Add(new MasterPageItem { url = "SubjectManagement.aspx", text = "科目管理" });
                items.Add(new MasterPageItem { url = "QuestionManagement.aspx", text = "題目管理" });
                items.Add(new MasterPageItem { url = "QuestionBankManagement.aspx", text = "題庫管理" });
                items.Add(new MasterPageItem { url = "ExamGroupManagement.aspx", text = "測驗管理" });
                items.Add(new MasterPageItem { url = "TeacherViewStudentExamScore.aspx", text = "檢視學生測驗成績" });

            }

            //共同的選單列表內容
            items.Add(new MasterPageItem { url = "Logout.aspx", text = "登出" });

            // Example: a student gets five items, the four above plus Logout, and a teacher gets
            // nine. The property names url and text become the JSON keys.
            var masterPageTxt = JsonConvert.SerializeObject(items, Formatting.Indented);

            Response.Write(masterPageTxt);

        }

        public bool IsReusable
        {
            get
            {
                // False, so each request gets its own instance, because the fields hold that
                // request's objects.
                return false;
            }
        }


        //選單內容物件
        class MasterPageItem
        {
            public string url { get; set; }
            public string text { get; set; }
        }
    }
}
