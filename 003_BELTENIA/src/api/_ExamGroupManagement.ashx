<%@ WebHandler Language="C#" CodeBehind="_ExamGroupManagement.ashx.cs" Class="BELTENIA.api._ExamGroupManagement" %>
