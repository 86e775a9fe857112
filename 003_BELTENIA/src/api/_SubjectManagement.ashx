<%@ WebHandler Language="C#" CodeBehind="_SubjectManagement.ashx.cs" Class="BELTENIA.api._SubjectManagement" %>
