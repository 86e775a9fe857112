/*
 * Holds one question bank; QuestionIds is a comma-separated id list that is split on commas when
 * an exam loads, and TestTime and QuestionCount are shown as the exam's totals.
 */
using System;
using System.Web;

namespace BELTENIA.DTO
{
    public class question_banks
    {
        public int id { get; set; }
        public string QuestionBankName { get; set; }
        public int SubjectId { get; set; }
        public int Level { get; set; }
        public string QuestionIds { get; set; }
        public int TestTime { get; set; }
        public int QuestionCount { get; set; }
        public DateTime CreateTime { get; set; }
        public DateTime UpdateTime { get; set; }
    }
}
