<%@ WebHandler Language="C#" CodeBehind="_QuestionManagement.ashx.cs" Class="BELTENIA.api._QuestionManagement" %>
