/*
 * Builds JSON replies for web pages, each wrapping rows read through DB_Tool in an object with
 * valid, message and data fields. The three list methods return a whole lookup table.
 * ShowExamResultDetail takes an ExamRecordId from the posted form and UserType and SID from the
 * session. It loads that record's stored per-question results, fetches readable details for the
 * listed question IDs, and joins the two lists on question ID. It needs a live HttpContext with
 * form and session state.
 */
using BELTENIA.DTO;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;

namespace BELTENIA.Utility
{
    public class Common_Tool
    {
        /// <summary>
        /// 取得難易度列表
        /// </summary>
        /// <returns></returns>
        public static string GetLevelList()
        {

            // With null parameters DB_Tool runs the query with no parameter object. Json.NET
            // writes the DataTable as an array of row objects keyed by column name.
            DataTable dt = DB_Tool.Select_DataTable("SELECT * FROM question_level_id_map;", null);

            string Json = JsonConvert.SerializeObject(new { valid = true, message = string.Empty, data = dt }, Formatting.Indented);

            return Json;

        }

        public static string GetSubjectList()
        {
            DataTable dt = DB_Tool.Select_DataTable("SELECT * FROM subject;", null);

            string Json = JsonConvert.SerializeObject(new { valid = true, message = string.Empty, data = dt }, Formatting.Indented);

            return Json;
        }

        /// <summary>
        /// 取得科系列表
        /// </summary>
        /// <returns></returns>
        public static string GetDepartmentList()
        {
            DataTable dt = DB_Tool.Select_DataTable("SELECT * FROM department", null);

            string Json = JsonConvert.SerializeObject(new { valid = true, message = string.Empty, data = dt }, Formatting.Indented);

            return Json;
        }

        /// <summary>
        /// 顯示考試結果
        /// </summary>
        /// <returns></returns>
        public static string ShowExamResultDetail()
        {
            // A blank or missing ExamRecordId becomes -1. A non-numeric value makes
            // Convert.ToInt32 throw FormatException.
            int ExamRecordId = string.IsNullOrWhiteSpace(HttpContext.Current.Request.Form["ExamRecordId"]) ? -1 : Convert.ToInt32(HttpContext.Current.Request.Form["ExamRecordId"]);
            //學生 (UserType 2) 只能看自己的測驗記錄，老師可以看所有的
            int SID = Convert.ToInt32(HttpContext.Current.Session["UserType"]) == 2 ? Convert.ToInt32(HttpContext.Current.Session["SID"]) : -1;
            string Json = string.Empty;
            //1. 用 ExamRecordId 找出 ExamResult
            string ExamResultJson = DB_Tool.Select_Single<string>(@"SELECT ExamResult FROM exam_record where id = @ExamRecordId and (@SID = -1 or StuId = @SID)", new { ExamRecordId = ExamRecordId, SID = SID });
            if (ExamResultJson == null)
            {
                return JsonConvert.SerializeObject(new { valid = false, message = "查無此測驗記錄", data = string.Empty }, Formatting.Indented);
            }
            // The stored JSON is an array of items carrying QId, correctAns, userAns and IsRight,
            // the fields the join below reads. Dapper expands IN @QIdList into one parameter per
            // ID.
            List<ExamResult> ExamResultList = JsonConvert.DeserializeObject<List<ExamResult>>(ExamResultJson);

            //2. 取得所有 Question ID
            var QIdList = ExamResultList.Select(x => x.QId).ToList();


            //3. 用 Question ID 取得每題的
            var temp = DB_Tool.Select_List<questionForHuman>(@"
            SELECT 
                questions.id,
                Question AS 問題內容,
                question_level_id_map.Descript AS 難易程度,
                subject.SubjectName AS 科目名稱
            FROM
                questions
                    LEFT JOIN
                question_level_id_map ON questions.Level = question_level_id_map.id
                    LEFT JOIN
                subject ON questions.SubjectId = subject.id
            WHERE
                questions.id IN @QIdList;
            ", new { QIdList = QIdList });


            //LINQ 合併兩個List
            var Result = (from e in temp
                          join d in ExamResultList on e.id equals d.QId
                          select new
                          {
                              // The inner join drops results whose QId has no row in questions. It
                              // follows the order of temp, which is the database's order rather
                              // than the exam's. IsRight equal to 1 shows as correct and any other
                              // value as wrong.
                              Qid = d.QId,
                              Question = e.問題內容,
                              Lv = e.難易程度,
                              Subject = e.科目名稱,
                              correctAns = d.correctAns,
                              userAns = d.userAns,
                              Result = d.IsRight == 1 ? "正確" : "錯誤"
                          }
                          ).ToList();

            Json = JsonConvert.SerializeObject(new { valid = true, message = string.Empty, data = Result }, Formatting.Indented);

            return Json;
        }

        /// <summary>
        /// Dapper fills this by matching column names to property names, so the property names must
        /// equal the aliases in the SELECT above.
        /// </summary>
        private class questionForHuman
        {
            public int id { get; set; }
            public string 問題內容 { get; set; }
            public string 難易程度 { get; set; }
            public string 科目名稱 { get; set; }
        }
    }
}
