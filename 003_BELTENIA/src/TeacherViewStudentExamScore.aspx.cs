/*
 * Gates this page on each load: anonymous visitors are sent to index.aspx, and logged-in users who
 * lack permission get an alert and an otherwise empty form.
 */
using BELTENIA.Utility;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace BELTENIA
{
    public partial class TeacherViewStudentExamScore : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (BELTENIA.Utility.Valid_Tool.CheckLoginState())
            {
                // The permission key is the .aspx file name taken from the physical path, here
                // TeacherViewStudentExamScore.aspx.
                if (!BELTENIA.Utility.Valid_Tool.CheckAccessPermission(System.IO.Path.GetFileName(Request.PhysicalPath)))
                {
                    ScriptManager.RegisterClientScriptBlock(this, this.GetType(), "js", "alert('您沒有觀看此頁面的權限 !');" +
                        "location.href = 'index.aspx';", true);
                    //只送出上面的提示，不送出頁面內容
                    foreach (Control c in form1.Controls) if (!(c is ScriptManager)) c.Visible = false;
                    return;
                }
            }
            else
            {
                // Redirect ends the response, so no page content is sent.
                Response.Redirect("~/index.aspx");
            }
        }
    }
}
