<%@ WebHandler Language="C#" CodeBehind="_UpdateStudentPersonalData.ashx.cs" Class="BELTENIA.api._UpdateStudentPersonalData" %>
