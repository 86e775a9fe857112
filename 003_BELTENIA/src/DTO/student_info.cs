/*
 * Holds the student details written alongside a new student account.
 */
using System.Web;

namespace BELTENIA.DTO
{
    public class student_info
    {
        public string Acct { get; set; }
        public string Name { get; set; }
        public int DepartmentId { get; set; }
    }
}
