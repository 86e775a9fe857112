<%@ WebHandler Language="C#" CodeBehind="_Login.ashx.cs" Class="BELTENIA.api._Login" %>
