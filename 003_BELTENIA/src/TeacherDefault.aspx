<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="TeacherDefault.aspx.cs" Inherits="BELTENIA.TeacherDefault" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>教師首頁</title>
    <script src="Scripts/common.js"></script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager runat="server" />
        <div id="menu"></div>
        <h2>教師首頁</h2>
        <p>老師您好，歡迎使用線上測驗系統，請由上方選單選擇功能。</p>
    </form>
</body>
</html>
