<%@ WebHandler Language="C#" CodeBehind="_ActualExam.ashx.cs" Class="BELTENIA.api._ActualExam" %>
