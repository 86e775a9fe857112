/*
 * Holds one subject, whose name appears in exam summaries.
 */
using System.Web;

namespace BELTENIA.DTO
{
    public class subject
    {
        public int id { get; set; }
        public string SubjectName { get; set; }
    }
}
