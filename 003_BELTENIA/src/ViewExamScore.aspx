<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ViewExamScore.aspx.cs" Inherits="BELTENIA.ViewExamScore" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>檢視測驗成績</title>
    <script src="Scripts/common.js"></script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager runat="server" />
        <div id="menu"></div>
        <h2>檢視測驗成績</h2>
        <p>點選一筆測驗記錄檢視每題的結果。</p>
        <table id="list" border="1"></table>
        <h3>作答明細</h3>
        <table id="detail" border="1"></table>
        <script>showScores('api/_ViewExamScore.ashx?Method=');</script>
    </form>
</body>
</html>
