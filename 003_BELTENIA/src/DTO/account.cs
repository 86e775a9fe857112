/*
 * Holds one login account row; Pwd holds the output of Valid_Tool.HashPwd and UserType holds a
 * UserIdentity value.
 */
using System.Web;

namespace BELTENIA.DTO
{
    public class account
    {
        public int id { get; set; }
        public string Acct { get; set; }
        public string Pwd { get; set; }
        public int UserType { get; set; }
    }
}
