<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ViewStudentList.aspx.cs" Inherits="BELTENIA.ViewStudentList" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>檢視 / 管理 學生列表</title>
    <script src="Scripts/common.js"></script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager runat="server" />
        <div id="menu"></div>
        <h2>檢視 / 管理 學生列表</h2>
        <table id="list" border="1"></table>
        <h3>編輯學生 <span id="Acct"></span></h3>
        <p>姓名 <input id="Name" /></p>
        <p>科系 <select id="DepartmentId"></select></p>
        <p>密碼 <input id="Pwd" placeholder="不更改請留空" /></p>
        <button type="button" onclick="save()">儲存</button>
        <pre id="Msg"></pre>
        <script>
            var api = 'api/_ViewStudentList.ashx?Method=';
            callApi(api + 'GetDepartmentList', {}, function (r) { fillSelect('DepartmentId', r.data, 'id', 'DepartmentName'); });

            function load() {
                callApi(api + 'GetStuList', {}, function (r) { showTable('list', r.Data, pick); });
            }

            function pick(row) {
                $('Acct').textContent = row['學生帳號'];
                callApi(api + 'GetStuData', { Acct: row['學生帳號'] }, function (r) {
                    $('Name').value = r.Data.Name;
                    $('DepartmentId').value = r.Data.DepartmentId;
                    $('Pwd').value = '';
                });
            }

            function save() {
                var data = { Acct: $('Acct').textContent, Name: $('Name').value, DepartmentId: $('DepartmentId').value, Pwd: $('Pwd').value };
                callApi(api + 'UpdatePersonalData', data, function (r) {
                    $('Msg').textContent = r.Success ? '已儲存' : r.Msg;
                    load();
                });
            }

            load();
        </script>
    </form>
</body>
</html>
