<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="SubjectManagement.aspx.cs" Inherits="BELTENIA.SubjectManagement" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>科目管理</title>
    <script src="Scripts/common.js"></script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager runat="server" />
        <div id="menu"></div>
        <h2>科目管理</h2>
        <table id="list" border="1"></table>
        <p>科目名稱 <input id="SubjectName" /> <button type="button" onclick="createSubject()">新增科目</button></p>
        <pre id="Msg"></pre>
        <script>
            var api = 'api/_SubjectManagement.ashx?Method=';

            function load() {
                callApi(api + 'GetDataList', {}, function (r) { showTable('list', r.Data); });
            }

            function createSubject() {
                callApi(api + 'CreateSubject', { SubjectName: $('SubjectName').value }, function (r) {
                    $('Msg').textContent = r.Success ? '新增成功' : r.Msg;
                    load();
                });
            }

            load();
        </script>
    </form>
</body>
</html>
