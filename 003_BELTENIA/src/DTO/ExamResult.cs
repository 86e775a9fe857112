using System.Web;

namespace BELTENIA.DTO
{
    public class ExamResult
    {
        public int QId { get; set; }
        public string correctAns { get; set; }
        public string userAns { get; set; }
        public int IsRight { get; set; }
    }
}
