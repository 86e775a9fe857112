<%@ WebHandler Language="C#" CodeBehind="_ViewExamScore.ashx.cs" Class="BELTENIA.api._ViewExamScore" %>
