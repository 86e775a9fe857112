/*
 * Checks page and menu access for each role by fetching menu URLs, raw page HTML and teacher-only
 * handlers as a teacher, a student or an anonymous visitor. Each role uses its own Site instance,
 * so cookies never cross between them. Site.NewStudent signs in a separate teacher to create the
 * student account. Each handler reports refusal in its own JSON field ("msgTxt", "ErrMsg" or
 * "Msg"), so the assertions read whichever field that handler uses.
 */
using System.Linq;
using Xunit;

namespace BELTENIA.Tests
{
    public class PageTests
    {
        /// <summary>
        /// The reply must be a JSON array: Select walks its items and reads each item's "url",
        /// keeping menu order.
        /// </summary>
        private static string[] Menu(Site site, string pageName)
        {
            return site.Post("api/CreateMasterPage.ashx", "pageName", pageName).Select(item => (string)item["url"]).ToArray();
        }

        [Fact]
        public void EachRoleGetsItsOwnMenu()
        {
            var teacher = Site.Teacher();
            var student = Site.Student(Site.NewStudent());

            Assert.Equal(new[] { "TeacherDefault.aspx", "CreateStudent.aspx", "ViewStudentList.aspx", "SubjectManagement.aspx", "QuestionManagement.aspx",
                "QuestionBankManagement.aspx", "ExamGroupManagement.aspx", "TeacherViewStudentExamScore.aspx", "Logout.aspx" }, Menu(teacher, "TeacherDefault.aspx"));
            Assert.Equal(new[] { "StudentDefault.aspx", "PrepareExams.aspx", "ViewExamScore.aspx", "UpdateStudentPersonalData.aspx", "Logout.aspx" }, Menu(student, "StudentDefault.aspx"));
            // Login.aspx gets no menu even for a signed-in teacher, and a Site that never logged
            // in gets none for a teacher page.
            Assert.Empty(Menu(teacher, "Login.aspx"));
            Assert.Empty(Menu(new Site(), "TeacherDefault.aspx"));
        }

        [Fact]
        public void AnonymousUserIsSentToIndex()
        {
            var response = new Site().Get("TeacherDefault.aspx");

            // Site does not follow redirects, so the 302 and its Location header reach the test as
            // sent.
            Assert.Equal(302, (int)response.StatusCode);
            Assert.EndsWith("index.aspx", response.Headers.Location.ToString());
        }

        [Fact]
        public void WrongRoleGetsThePermissionAlert()
        {
            var student = Site.Student(Site.NewStudent());
            // A student still receives a page body, so the refusal is checked in the HTML content
            // rather than in the status code.
            string studentPage = student.Get("TeacherDefault.aspx").Content.ReadAsStringAsync().Result;
            string teacherPage = Site.Teacher().Get("TeacherDefault.aspx").Content.ReadAsStringAsync().Result;

            Assert.Contains("alert('您沒有觀看此頁面的權限 !');location.href = 'index.aspx';", studentPage);
            Assert.DoesNotContain("老師您好", studentPage);
            // The CreateStudent page served to a student must not contain the handler address that
            // its script would call.
            Assert.DoesNotContain("_CreateStudent.ashx", student.Get("CreateStudent.aspx").Content.ReadAsStringAsync().Result);
            Assert.DoesNotContain("您沒有觀看此頁面的權限", teacherPage);
            Assert.Contains("教師首頁", teacherPage);
            Assert.Contains("老師您好", teacherPage);
        }

        [Fact]
        public void StudentIsRefusedByTeacherHandlers()
        {
            var student = Site.Student(Site.NewStudent());
            string acct = Site.NewName("stu");

            Assert.Equal("logout", (string)student.Post("api/_CreateStudent.ashx?Method=AddStudent", "Acct", acct, "Pwd", "pw", "Name", "x", "Department", 1)["msgTxt"]);
            Assert.Equal("logout", (string)student.Post("api/_ExamGroupManagement.ashx?Method=CreateExam", "QBId", 1, "ExamTypeId", 1, "StuIds", "1")["ErrMsg"]);
            foreach (string api in new[] { "_ExamGroupManagement.ashx?Method=GetStuList", "_QuestionManagement.ashx?Method=GetDataList", "_QuestionBankManagement.ashx?Method=GetDataList" })
            {
                Assert.Equal("logout", (string)student.Post("api/" + api)["ErrMsg"]);
            }
            foreach (string api in new[] { "_ViewStudentList.ashx?Method=GetStuList", "_SubjectManagement.ashx?Method=GetDataList", "_TeacherViewStudentExamScore.ashx?Method=GetExamScoreList" })
            {
                Assert.Equal("logout", (string)student.Post("api/" + api)["Msg"]);
            }
            // The refused AddStudent call must not have created an account, so a login with that
            // account fails.
            Assert.False((bool)new Site().Login(acct, "pw", 2)["IsSuccess"]);
        }

        [Fact]
        public void LogoutEndsTheSession()
        {
            var teacher = Site.Teacher();

            var response = teacher.Get("Logout.aspx");

            // After Logout the same Site keeps its cookie, yet handlers now answer "logout", so
            // the session was ended on the server.
            Assert.EndsWith("index.aspx", response.Headers.Location.ToString());
            Assert.Equal("logout", (string)teacher.Post("api/_SubjectManagement.ashx?Method=GetDataList")["Msg"]);
        }
    }
}
