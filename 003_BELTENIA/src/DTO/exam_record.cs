/*
 * Holds one graded submission: ExamResult is the JSON of the per-question results and totalScore
 * is the truncated 0 to 100 percentage, both written by SubminExam.
 */
using System;
using System.Web;

namespace BELTENIA.DTO
{
    public class exam_record
    {
        public int id { get; set; }
        public int StuId { get; set; }
        public int ExamId { get; set; }
        public string ExamResult { get; set; }
        public int totalScore { get; set; }
        public int ExamTypeId { get; set; }
        public DateTime CreateTime { get; set; }

    }
}
