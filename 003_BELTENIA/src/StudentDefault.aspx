<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="StudentDefault.aspx.cs" Inherits="BELTENIA.StudentDefault" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>學生首頁</title>
    <script src="Scripts/common.js"></script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager runat="server" />
        <div id="menu"></div>
        <h2>學生首頁</h2>
        <p>同學您好，歡迎使用線上測驗系統，請由上方選單選擇功能。</p>
    </form>
</body>
</html>
