using System.Linq;
using Xunit;

namespace BELTENIA.Tests
{
    public class PageTests
    {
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
            Assert.Empty(Menu(teacher, "Login.aspx"));
            Assert.Empty(Menu(new Site(), "TeacherDefault.aspx"));
        }

        [Fact]
        public void AnonymousUserIsSentToIndex()
        {
            var response = new Site().Get("TeacherDefault.aspx");

            Assert.Equal(302, (int)response.StatusCode);
            Assert.EndsWith("index.aspx", response.Headers.Location.ToString());
        }

        [Fact]
        public void WrongRoleGetsThePermissionAlert()
        {
            string studentPage = Site.Student(Site.NewStudent()).Get("TeacherDefault.aspx").Content.ReadAsStringAsync().Result;
            string teacherPage = Site.Teacher().Get("TeacherDefault.aspx").Content.ReadAsStringAsync().Result;

            Assert.Contains("alert('您沒有觀看此頁面的權限 !');location.href = 'index.aspx';", studentPage);
            Assert.DoesNotContain("您沒有觀看此頁面的權限", teacherPage);
            Assert.Contains("教師首頁", teacherPage);
        }

        [Fact]
        public void LogoutEndsTheSession()
        {
            var teacher = Site.Teacher();

            var response = teacher.Get("Logout.aspx");

            Assert.EndsWith("index.aspx", response.Headers.Location.ToString());
            Assert.Equal("logout", (string)teacher.Post("api/_SubjectManagement.ashx?Method=GetDataList")["Msg"]);
        }
    }
}
