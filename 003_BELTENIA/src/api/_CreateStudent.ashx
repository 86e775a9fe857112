<%@ WebHandler Language="C#" CodeBehind="_CreateStudent.ashx.cs" Class="BELTENIA.api._CreateStudent" %>
