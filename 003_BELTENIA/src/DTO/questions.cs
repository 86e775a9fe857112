/*
 * Holds one question; a submitted answer scores only when it equals Ans exactly.
 */
using System.Web;

namespace BELTENIA.DTO
{
    public class questions
    {
        public int id { get; set; }
        public string Question { get; set; }
        public string Ans { get; set; }
        public int Level { get; set; }
        public int SubjectId { get; set; }
    }
}
