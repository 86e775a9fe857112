<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="TeacherViewStudentExamScore.aspx.cs" Inherits="BELTENIA.TeacherViewStudentExamScore" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>檢視學生測驗成績</title>
    <script src="Scripts/common.js"></script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager runat="server" />
        <div id="menu"></div>
        <h2>檢視學生測驗成績</h2>
        <p>點選一筆測驗記錄檢視每題的結果。</p>
        <table id="list" border="1"></table>
        <h3>作答明細</h3>
        <table id="detail" border="1"></table>
        <script>showScores('api/_TeacherViewStudentExamScore.ashx?Method=');</script>
    </form>
</body>
</html>
