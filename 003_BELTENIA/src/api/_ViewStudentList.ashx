<%@ WebHandler Language="C#" CodeBehind="_ViewStudentList.ashx.cs" Class="BELTENIA.api._ViewStudentList" %>
