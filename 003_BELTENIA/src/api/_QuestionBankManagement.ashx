<%@ WebHandler Language="C#" CodeBehind="_QuestionBankManagement.ashx.cs" Class="BELTENIA.api._QuestionBankManagement" %>
