/*
 * Checks the teacher's student and subject handlers: creating a student who can then sign in,
 * editing a student's name, department and password, creating subjects, and the messages given for
 * refused input. Students and subjects get random names from Site.NewName, so repeated runs do not
 * collide. Passwords are checked in two ways: by login, and by reading the database through
 * Site.StoredPwd.
 */
using System.Linq;
using Xunit;

namespace BELTENIA.Tests
{
    public class TeacherStudentTests
    {
        private const string CreateStudent = "api/_CreateStudent.ashx?Method=";
        private const string StudentList = "api/_ViewStudentList.ashx?Method=";
        private const string Subject = "api/_SubjectManagement.ashx?Method=";

        [Fact]
        public void TeacherAddsAStudentWhoCanSignIn()
        {
            string acct = Site.NewName("stu");

            var answer = Site.Teacher().Post(CreateStudent + "AddStudent", "Acct", acct, "Pwd", "pw", "Name", "王小明", "Department", 1);

            Assert.True((bool)answer["status"]);
            // The database row must not hold the password as given; only inequality with the plain
            // text is checked.
            Assert.NotEqual("pw", Site.StoredPwd(acct));
            var login = new Site().Login(acct, "pw", 2);
            Assert.True((bool)login["IsSuccess"]);
            Assert.Equal("StudentDefault.aspx", (string)login["Data"]);
        }

        [Fact]
        public void TeacherEditsAStudent()
        {
            string acct = Site.NewStudent();
            var teacher = Site.Teacher();

            var answer = teacher.Post(StudentList + "UpdatePersonalData", "Acct", acct, "Name", "陳大文", "DepartmentId", 2, "Pwd", "newpw");

            Assert.True((bool)answer["Success"]);
            var row = teacher.Post(StudentList + "GetStuList")["Data"].Single(r => (string)r["學生帳號"] == acct);
            Assert.Equal("陳大文", (string)row["學生姓名"]);
            // Department 2 is shown by name in the list, and the list carries no password field.
            Assert.Equal("電機工程系", (string)row["科系名稱"]);
            Assert.Null(row["學生登入密碼"]);
            var data = teacher.Post(StudentList + "GetStuData", "Acct", acct)["Data"];
            Assert.Equal(2, (int)data["DepartmentId"]);
            Assert.Null(data["Pwd"]);
            // The new password is not stored as plain text, yet logging in with it succeeds.
            Assert.NotEqual("newpw", Site.StoredPwd(acct));
            Assert.True((bool)new Site().Login(acct, "newpw", 2)["IsSuccess"]);

            // An empty Pwd keeps the old password, which is why "newpw" still logs in afterwards.
            Assert.True((bool)teacher.Post(StudentList + "UpdatePersonalData", "Acct", acct, "Name", "陳大文", "DepartmentId", 3, "Pwd", "")["Success"]);
            Assert.True((bool)new Site().Login(acct, "newpw", 2)["IsSuccess"]);
        }

        [Fact]
        public void TeacherCreatesASubject()
        {
            string name = Site.NewName("科目");
            var teacher = Site.Teacher();

            Assert.True((bool)teacher.Post(Subject + "CreateSubject", "SubjectName", name)["Success"]);

            Assert.Contains(teacher.Post(Subject + "GetDataList")["Data"], r => (string)r["科目名稱"] == name);
        }

        [Fact]
        public void RefusedInputIsNamed()
        {
            var teacher = Site.Teacher();

            string empty = (string)teacher.Post(CreateStudent + "AddStudent", "Acct", "", "Pwd", "", "Name", "", "Department", 1)["msgTxt"];
            Assert.Equal("帳號未填\n密碼未填\n姓名未填\n", empty);
            // The existing account "teacher" is refused, and this message has no trailing newline,
            // unlike the field messages.
            Assert.Equal("帳號已存在", (string)teacher.Post(CreateStudent + "AddStudent", "Acct", "teacher", "Pwd", "x", "Name", "x", "Department", 1)["msgTxt"]);
            Assert.Equal("姓名未填\n", (string)teacher.Post(StudentList + "UpdatePersonalData", "Acct", Site.NewStudent(), "Name", "", "DepartmentId", 1, "Pwd", "")["Msg"]);

            string name = Site.NewName("科目");
            teacher.Post(Subject + "CreateSubject", "SubjectName", name);
            // A second subject with the same name is refused.
            Assert.Equal("科目已存在\n", (string)teacher.Post(Subject + "CreateSubject", "SubjectName", name)["Msg"]);
            // Contains is used because only this part of the message is checked.
            Assert.Contains("科目名稱未填", (string)teacher.Post(Subject + "CreateSubject", "SubjectName", "")["Msg"]);
        }
    }
}
