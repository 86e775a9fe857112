<%@ WebHandler Language="C#" CodeBehind="CreateMasterPage.ashx.cs" Class="BELTENIA.api.CreateMasterPage" %>
