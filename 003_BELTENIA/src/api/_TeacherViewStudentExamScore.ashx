<%@ WebHandler Language="C#" CodeBehind="_TeacherViewStudentExamScore.ashx.cs" Class="BELTENIA.api._TeacherViewStudentExamScore" %>
