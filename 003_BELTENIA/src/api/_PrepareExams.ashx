<%@ WebHandler Language="C#" CodeBehind="_PrepareExams.ashx.cs" Class="BELTENIA.api._PrepareExams" %>
