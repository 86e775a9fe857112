/*
 * Checks the teacher's question, bank and exam handlers. Each test signs in its own teacher and
 * builds a new subject, so the question pools of different tests never mix. Banks are checked
 * through GetQuestionBankInfo, whose QuestionIds field is parsed by Ids. Refusals are compared as
 * exact ErrMsg text in which each failed field adds one line ending in a newline.
 */
using Newtonsoft.Json.Linq;
using System.Linq;
using Xunit;

namespace BELTENIA.Tests
{
    public class TeacherExamTests
    {
        private const string Question = "api/_QuestionManagement.ashx?Method=";
        private const string Bank = "api/_QuestionBankManagement.ashx?Method=";
        private const string Exam = "api/_ExamGroupManagement.ashx?Method=";

        private static int[] Ids(JToken bank)
        {
            // Turns comma-separated ids into ints, so "12,15" becomes [12, 15]. An empty string
            // makes int.Parse throw.
            return ((string)bank["QuestionIds"]).Split(',').Select(int.Parse).ToArray();
        }

        [Fact]
        public void QuestionIsCreatedThenUpdated()
        {
            var teacher = Site.Teacher();
            int subject = teacher.NewSubject();
            int qid = teacher.NewQuestion(subject, 1, "A");

            var answer = teacher.Post(Question + "UpdateQuestion", "QId", qid, "Question", "改過的題目" + qid, "Ans", "B", "Level", 3, "SubjectId", subject);

            Assert.True((bool)answer["IsSuccess"]);
            var row = teacher.Post(Question + "GetDataList")["Data"].Single(r => (int)r["題目編號"] == qid);
            Assert.Equal("改過的題目" + qid, (string)row["問題"]);
            Assert.Equal("B", (string)row["答案"]);
            // The list shows level 3 as a text label, while GetQuestionInfo returns the number.
            Assert.Equal("困難", (string)row["難易度"]);
            Assert.Equal(3, (int)teacher.Post(Question + "GetQuestionInfo", "QId", qid)["Data"]["Level"]);
        }

        [Fact]
        public void QuestionTextIsChecked()
        {
            var teacher = Site.Teacher();

            // 101 characters is one over the limit the message states.
            Assert.Equal("題目超過100字\n", (string)teacher.Post(Question + "CreateQuestion", "Question", new string('題', 101), "Ans", "A", "Level", 1, "SubjectId", 1)["ErrMsg"]);
            Assert.Equal("題目未填\n", (string)teacher.Post(Question + "UpdateQuestion", "QId", 1, "Question", "", "Ans", "A", "Level", 1, "SubjectId", 1)["ErrMsg"]);
        }

        [Fact]
        public void BankTakesDistinctQuestionsOfItsSubjectAndLevel()
        {
            var teacher = Site.Teacher();
            int subject = teacher.NewSubject();
            // Three level-1 questions in the subject, followed by a level-2 question and a level-1
            // question in another subject that must not be picked.
            int[] easy = Enumerable.Range(0, 3).Select(i => teacher.NewQuestion(subject, 1, "A")).ToArray();
            teacher.NewQuestion(subject, 2, "A");
            teacher.NewQuestion(teacher.NewSubject(), 1, "A");

            // Asking for 3 equals the number that fit, so the bank must take all three without
            // repeats.
            int bank = teacher.NewBank(subject, 1, 3, out string error);

            // On success ErrMsg comes back as an empty string, not null.
            Assert.Equal("", error);
            Assert.Equal(easy, Ids(teacher.Post(Bank + "GetQuestionBankInfo", "QBId", bank)["Data"]).OrderBy(id => id));
        }

        [Fact]
        public void BankNeedsANameAndEnoughQuestions()
        {
            var teacher = Site.Teacher();
            int subject = teacher.NewSubject();
            teacher.NewQuestion(subject, 1, "A");

            // Only one question fits but two are asked for, so the bank is refused and NewBank
            // returns -1.
            Assert.Equal(-1, teacher.NewBank(subject, 1, 2, out string error));
            Assert.Equal("系統中此條件題目數量不足\n", error);
            // A count of 0 is refused with the count message even though level 3 has no questions
            // at all.
            Assert.Equal(-1, teacher.NewBank(subject, 3, 0, out error));
            Assert.Equal("題目數量需大於0\n", error);
            // This update sends no QuestionCount, and the missing field gets the same message as a
            // zero count.
            Assert.Equal("題目數量需大於0\n", (string)teacher.Post(Bank + "UpdateQuestionBank", "QuestionBankId", 1, "QuestionBankName", "x", "SubjectId", subject, "Level", 1, "TestTime", 30)["ErrMsg"]);
            Assert.Equal("題庫名稱未填\n", (string)teacher.Post(Bank + "CreateQuestionBank", "QuestionBankName", "", "SubjectId", subject, "Level", 1, "TestTime", 30, "QuestionCount", 1)["ErrMsg"]);
        }

        [Fact]
        public void BankUpdateSavesItsNewValues()
        {
            var teacher = Site.Teacher();
            int subject = teacher.NewSubject();
            // Two level-3 questions and one level-1 question; the bank starts out holding the
            // level-1 one.
            int[] hard = Enumerable.Range(0, 2).Select(i => teacher.NewQuestion(subject, 3, "A")).ToArray();
            teacher.NewQuestion(subject, 1, "A");
            int bank = teacher.NewBank(subject, 1, 1, out _);

            var answer = teacher.Post(Bank + "UpdateQuestionBank", "QuestionBankId", bank, "QuestionBankName", "新名稱" + bank, "SubjectId", subject, "Level", 3, "TestTime", 45, "QuestionCount", 2);

            Assert.True((bool)answer["IsSuccess"]);
            var info = teacher.Post(Bank + "GetQuestionBankInfo", "QBId", bank)["Data"];
            Assert.Equal("新名稱" + bank, (string)info["QuestionBankName"]);
            Assert.Equal(3, (int)info["Level"]);
            Assert.Equal(45, (int)info["TestTime"]);
            // The update draws the bank's questions again, so level 3 with a count of 2 gives
            // exactly the two hard ones.
            Assert.Equal(hard, Ids(info).OrderBy(id => id));
        }

        [Fact]
        public void ExamIsGivenToStudents()
        {
            var teacher = Site.Teacher();
            int subject = teacher.NewSubject();
            teacher.NewQuestion(subject, 1, "A");
            int bank = teacher.NewBank(subject, 1, 1, out _);

            // StuIds is the student ids joined by commas, and the exam list returns that same
            // text.
            string stuIds = teacher.StudentId(Site.NewStudent()) + "," + teacher.StudentId(Site.NewStudent());

            int exam = teacher.NewExam(bank, 2, stuIds);

            var row = teacher.Post(Exam + "GetExamList")["Data"].Single(r => (int)r["測驗編號"] == exam);
            Assert.Equal(stuIds, (string)row["學生編號群組"]);
            Assert.Equal("一次性測驗", (string)row["測驗類型"]);
        }

        [Fact]
        public void ExamNeedsTypeBankAndStudents()
        {
            // All three fields are empty, and the reply lists one line for each, in the order
            // type, bank, students.
            var answer = Site.Teacher().Post(Exam + "CreateExam", "QBId", "", "ExamTypeId", "", "StuIds", "");

            Assert.False((bool)answer["IsSuccess"]);
            Assert.Equal("未選擇測驗類型\n未選擇題庫\n未選擇學生\n", (string)answer["ErrMsg"]);
        }
    }
}
