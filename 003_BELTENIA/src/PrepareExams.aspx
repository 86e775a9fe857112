<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="PrepareExams.aspx.cs" Inherits="BELTENIA.PrepareExams" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>待測驗列表</title>
    <script src="Scripts/common.js"></script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager runat="server" />
        <div id="menu"></div>
        <h2>待測驗列表</h2>
        <p>點選一個測驗開始作答。</p>
        <table id="list" border="1"></table>
        <script>
            callApi('api/_PrepareExams.ashx?Method=GetPrepareExamsList', {}, function (r) {
                showTable('list', r.Data, function (row) { location.href = 'ActualExam.aspx?ExamId=' + row['測驗編號']; });
            });
        </script>
    </form>
</body>
</html>
