/*
 * Checks session login state and page access, and hashes and verifies passwords. CheckLoginState
 * and CheckAccessPermission read IsLogin and UserType from the current session, so a login step
 * must have stored them first. A page is allowed only if its file name is in a fixed table listing
 * the user types it admits. HashPwd and CheckPwd share one private PBKDF2 routine. Hashing draws a
 * random salt and returns "salt:hash" in Base64, and checking splits that string, rehashes the
 * input with the same salt and compares the strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Web;

namespace BELTENIA.Utility
{
    public class Valid_Tool
    {
        /// <summary>
        /// 檢查登入狀態
        /// </summary>
        /// <returns></returns>
        public static bool CheckLoginState()
        {
            if (HttpContext.Current.Session["IsLogin"] != null)
            {
                // Convert.ToBoolean accepts a stored bool or a string such as "True". Any other
                // string throws FormatException.
                bool LoginState = Convert.ToBoolean(HttpContext.Current.Session["IsLogin"]);

                if (LoginState == true)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        public static bool CheckAccessPermission(string CurrentPageName)
        {
            // The table is rebuilt on every call. Each page maps to the UserType values it admits:
            // 1 for the first group and 2 for the group marked as student.
            Dictionary<string, int[]> AccessPermissionMapping = new Dictionary<string, int[]>();
            //要給誰進入這個頁面
            AccessPermissionMapping.Add("TeacherDefault.aspx", new int[] { 1 });
            AccessPermissionMapping.Add("CreateStudent.aspx", new int[] { 1 });
            AccessPermissionMapping.Add("ViewStudentList.aspx", new int[] { 1 });
            AccessPermissionMapping.Add("SubjectManagement.aspx", new int[] { 1 });
            AccessPermissionMapping.Add("QuestionManagement.aspx", new int[] { 1 });
            AccessPermissionMapping.Add("QuestionBankManagement.aspx", new int[] { 1 });
            AccessPermissionMapping.Add("ExamGroupManagement.aspx", new int[] { 1 });
            AccessPermissionMapping.Add("TeacherViewStudentExamScore.aspx", new int[] { 1 });
            //學生
            AccessPermissionMapping.Add("StudentDefault.aspx", new int[] { 2 });
            AccessPermissionMapping.Add("PrepareExams.aspx", new int[] { 2 });
            AccessPermissionMapping.Add("ActualExam.aspx", new int[] { 2 });
            AccessPermissionMapping.Add("ViewExamScore.aspx", new int[] { 2 });
            AccessPermissionMapping.Add("UpdateStudentPersonalData.aspx", new int[] { 2 });


            // A missing UserType converts to 0, which no entry lists, so the page is refused.
            // Names match exactly: TeacherDefault.aspx passes for UserType 1, while
            // teacherdefault.aspx is absent and refused.
            int UserType = Convert.ToInt32(HttpContext.Current.Session["UserType"]);
            if (AccessPermissionMapping.ContainsKey(CurrentPageName) == false)
            {
                return false;
            }
            return AccessPermissionMapping[CurrentPageName].Contains(UserType);
        }

        /// <summary>
        /// 產生要存入 account.Pwd 的密碼雜湊 (隨機 salt + PBKDF2)，格式為 salt:雜湊
        /// </summary>
        public static string HashPwd(string Pwd)
        {
            // 16 random bytes from a cryptographic generator make two hashes of the same password
            // differ.
            byte[] Salt = new byte[16];
            using (RandomNumberGenerator Rng = RandomNumberGenerator.Create())
            {
                Rng.GetBytes(Salt);
            }
            return Convert.ToBase64String(Salt) + ":" + HashPwd(Pwd, Salt);
        }

        /// <summary>
        /// 檢查輸入的密碼是否與 account.Pwd 中的密碼雜湊相符
        /// </summary>
        public static bool CheckPwd(string Pwd, string PwdHash)
        {
            string[] SaltAndHash = PwdHash.Split(':');
            // For a value made by HashPwd, index 0 is the salt and index 1 the digest. Base64
            // never contains ':', so the split gives exactly those two parts.
            return HashPwd(Pwd, Convert.FromBase64String(SaltAndHash[0])) == SaltAndHash[1];
        }

        private static string HashPwd(string Pwd, byte[] Salt)
        {
            // PBKDF2 with HMAC-SHA256 and 100000 iterations gives 32 bytes, which encode to 44
            // Base64 characters. Changing the iteration count or length would make stored hashes
            // stop matching.
            using (Rfc2898DeriveBytes Pbkdf2 = new Rfc2898DeriveBytes(Pwd, Salt, 100000, HashAlgorithmName.SHA256))
            {
                return Convert.ToBase64String(Pbkdf2.GetBytes(32));
            }
        }


    }
}
