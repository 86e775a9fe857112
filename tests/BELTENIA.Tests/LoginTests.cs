/*
 * Checks login against the running site: a correct teacher login returns a redirect page and opens
 * teacher handlers for the same session, while a wrong password returns an error and later handler
 * calls answer "logout".
 */
using Xunit;

namespace BELTENIA.Tests
{
    public class LoginTests
    {
        [Fact]
        public void TeacherSignsInAndIsSentToTeacherDefault()
        {
            var site = new Site();

            var answer = site.Login("teacher", "teacher", 1);

            Assert.True((bool)answer["IsSuccess"]);
            Assert.Equal("TeacherDefault.aspx", (string)answer["Data"]);
            // Posting with no form fields succeeds only because the cookie set by Login carries
            // the session.
            Assert.True((bool)site.Post("api/_SubjectManagement.ashx?Method=GetDataList")["Success"]);
        }

        [Fact]
        public void WrongPasswordIsRefusedWithNoSession()
        {
            var site = new Site();

            var answer = site.Login("teacher", "wrong", 1);

            Assert.False((bool)answer["IsSuccess"]);
            Assert.Equal("帳密錯誤", (string)answer["ErrMsg"]);
            Assert.Equal("logout", (string)site.Post("api/_SubjectManagement.ashx?Method=GetDataList")["Msg"]);
        }
    }
}
