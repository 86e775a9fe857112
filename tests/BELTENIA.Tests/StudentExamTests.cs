/*
 * Runs the student side of exams from start to finish. xUnit constructs the class once per test,
 * so every test gets a fresh teacher session, a new student, a subject with two level-1 questions
 * answered "A" and "B", and a bank holding both. The tests then create exams on that bank, sign in
 * as the student, submit answers and read the scores back as the student or the teacher. Exam type
 * 2 can be taken once, while type 1 stays listed after it is submitted.
 */
using Newtonsoft.Json.Linq;
using System.Linq;
using Xunit;

namespace BELTENIA.Tests
{
    public class StudentExamTests
    {
        private const string Prepare = "api/_PrepareExams.ashx?Method=GetPrepareExamsList";
        /// <summary>
        /// Exam, Score and Own end in "Method=", so the handler method name is appended to them.
        /// </summary>
        private const string Exam = "api/_ActualExam.ashx?Method=";
        private const string Score = "api/_ViewExamScore.ashx?Method=";
        private const string Own = "api/_UpdateStudentPersonalData.ashx?Method=";

        /// <summary>
        /// Field initializers run before the constructor, so the teacher and the student already
        /// exist when the constructor builds the bank.
        /// </summary>
        private readonly Site teacher = Site.Teacher();
        private readonly string acct = Site.NewStudent();
        private readonly int bank;
        private readonly int[] qids;

        /// <summary>一個科目、答案為 A 與 B 的兩題，和包含兩題的題庫</summary>
        public StudentExamTests()
        {
            int subject = teacher.NewSubject();
            qids = new[] { teacher.NewQuestion(subject, 1, "A"), teacher.NewQuestion(subject, 1, "B") };
            // The bank draws 2 level-1 questions from a subject that has exactly two, so it holds
            // both. The creation error is discarded.
            bank = teacher.NewBank(subject, 1, 2, out _);
        }

        private static int[] Listed(Site student)
        {
            return student.Post(Prepare)["Data"].Select(r => (int)r["測驗編號"]).ToArray();
        }

        /// <summary>交卷: 第一題答對，第二題答錯</summary>
        private static JToken Submit(Site student, int exam, int[] qids)
        {
            // Pairs is a JSON array of QId/UserAns objects sent as one form field. "A" is right
            // and "X" is wrong, so a two-question exam scores 50.
            string pairs = new JArray(new JObject { ["QId"] = qids[0], ["UserAns"] = "A" }, new JObject { ["QId"] = qids[1], ["UserAns"] = "X" }).ToString();
            return student.Post(Exam + "SubminExam", "ExamId", exam, "Pairs", pairs);
        }

        [Fact]
        public void StudentTakesAnExamAndSeesTheScore()
        {
            int exam = teacher.NewExam(bank, 2, teacher.StudentId(acct).ToString());
            var student = Site.Student(acct);
            Assert.Contains(exam, Listed(student));
            // The server's question order is not fixed, so the ids are sorted first. Comparing
            // them with qids relies on the second question having the larger id.
            Assert.Equal(qids, student.Post(Exam + "GetQuestionList", "ExamId", exam)["obj"].Select(q => (int)q["題目編號"]).OrderBy(id => id));

            Assert.True((bool)Submit(student, exam, qids)["status"]);

            var record = student.Post(Score + "GetExamScoreList")["Data"].Single(r => (int)r["測驗編號"] == exam);
            // One correct answer out of two gives 50, so the score is the percentage of the exam's
            // questions answered right.
            Assert.Equal(50, (int)record["總分"]);
            var detail = student.Post(Score + "ShowExamResultDetail", "ExamRecordId", record["測驗記錄編號"])["data"];
            Assert.Equal(new[] { "正確", "錯誤" }, detail.OrderBy(d => (int)d["Qid"]).Select(d => (string)d["Result"]));
            // A different student asking for this record's detail is refused with valid set to
            // false.
            Assert.False((bool)Site.Student(Site.NewStudent()).Post(Score + "ShowExamResultDetail", "ExamRecordId", record["測驗記錄編號"])["valid"]);
        }

        [Fact]
        public void EveryQuestionOfTheExamIsScored()
        {
            string stuId = teacher.StudentId(acct).ToString();
            int chosen = teacher.NewExam(bank, 1, stuId);
            int blank = teacher.NewExam(bank, 1, stuId);
            // This question belongs to another subject and is not in the bank.
            int outside = teacher.NewQuestion(teacher.NewSubject(), 1, "C");
            var student = Site.Student(acct);

            string pairs = new JArray(new JObject { ["QId"] = qids[0], ["UserAns"] = "A" }, new JObject { ["QId"] = outside, ["UserAns"] = "C" }).ToString();
            // The right answer to the outside question does not count: the exam scores 50 from its
            // one correct bank question out of two.
            Assert.True((bool)student.Post(Exam + "SubminExam", "ExamId", chosen, "Pairs", pairs)["status"]);
            // An empty answer array is still accepted, and the exam then scores 0.
            Assert.True((bool)student.Post(Exam + "SubminExam", "ExamId", blank, "Pairs", "[]")["status"]);
            Assert.Equal("不合法的存取\n", (string)student.Post(Exam + "SubminExam", "ExamId", 999999, "Pairs", pairs)["msgTxt"]);

            var records = student.Post(Score + "GetExamScoreList")["Data"];
            Assert.Equal(50, (int)records.Single(r => (int)r["測驗編號"] == chosen)["總分"]);
            Assert.Equal(0, (int)records.Single(r => (int)r["測驗編號"] == blank)["總分"]);
        }

        [Fact]
        public void OnlyOwnExamsAreListedAndAOneTimeExamGoesOnceTaken()
        {
            string stuId = teacher.StudentId(acct).ToString();
            int once = teacher.NewExam(bank, 2, stuId);
            int practice = teacher.NewExam(bank, 1, stuId);
            // This exam is given to a different student, so it must be filtered out of this
            // student's list.
            int other = teacher.NewExam(bank, 1, teacher.StudentId(Site.NewStudent()).ToString());
            var student = Site.Student(acct);

            // The submit replies are ignored; only the resulting list is checked.
            Submit(student, once, qids);
            Submit(student, practice, qids);

            int[] listed = Listed(student);
            Assert.DoesNotContain(once, listed);
            Assert.Contains(practice, listed);
            Assert.DoesNotContain(other, listed);
            Assert.Equal("不合法的存取\n", (string)student.Post(Exam + "GetExamSummary", "ExamId", 999999)["msgTxt"]);
        }

        [Fact]
        public void TeacherSeesEveryStudentsScore()
        {
            int exam = teacher.NewExam(bank, 1, teacher.StudentId(acct).ToString());
            Submit(Site.Student(acct), exam, qids);

            var record = teacher.Post("api/_TeacherViewStudentExamScore.ashx?Method=GetExamScoreList")["Data"].Single(r => (int)r["測驗編號"] == exam);

            Assert.Equal("學生" + acct, (string)record["學生姓名"]);
            Assert.Equal(50, (int)record["總分"]);
            // The teacher's detail view has one entry per exam question, which is 2 here.
            Assert.Equal(2, teacher.Post("api/_TeacherViewStudentExamScore.ashx?Method=ShowExamResultDetail", "ExamRecordId", record["測驗記錄編號"])["data"].Count());
        }

        [Fact]
        public void StudentUpdatesOwnData()
        {
            var student = Site.Student(acct);
            // An empty name is refused, with the reason in Msg.
            Assert.Equal("姓名未填\n", (string)student.Post(Own + "UpdatePersonalData", "Name", "", "DepartmentId", 1, "Pwd", "x")["Msg"]);

            Assert.True((bool)student.Post(Own + "UpdatePersonalData", "Name", "新名字", "DepartmentId", 3, "Pwd", "newpw")["Success"]);

            var data = student.Post(Own + "GetStuData")["Data"];
            Assert.Equal("新名字", (string)data["Name"]);
            Assert.Equal(3, (int)data["DepartmentId"]);
            // The password never comes back in the data, and the stored value differs from the
            // plain text.
            Assert.Null(data["Pwd"]);
            Assert.NotEqual("newpw", Site.StoredPwd(acct));
            Assert.True((bool)new Site().Login(acct, "newpw", 2)["IsSuccess"]);
        }
    }
}
