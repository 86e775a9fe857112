/*
 * Holds one exam, tied to a question bank by QuestionBankId and to an exam type by ExamTypeId.
 */
using System;
using System.Web;

namespace BELTENIA.DTO
{
    public class exams
    {
        public int id { get; set; }
        public int QuestionBankId { get; set; }
        public string StuIds { get; set; }
        public int ExamTypeId { get; set; }
        public DateTime CreateTime { get; set; }

    }
}
