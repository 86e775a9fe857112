<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="CreateStudent.aspx.cs" Inherits="BELTENIA.CreateStudent" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>新增學生</title>
    <script src="Scripts/common.js"></script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager runat="server" />
        <div id="menu"></div>
        <h2>新增學生</h2>
        <p>帳號 <input id="Acct" /></p>
        <p>密碼 <input id="Pwd" /></p>
        <p>姓名 <input id="Name" /></p>
        <p>科系 <select id="Department"></select></p>
        <button type="button" onclick="addStudent()">新增</button>
        <pre id="msgTxt"></pre>
        <script>
            var api = 'api/_CreateStudent.ashx?Method=';
            callApi(api + 'GetSubjectInfos', {}, function (r) { fillSelect('Department', r.obj, 'id', 'DepartmentName'); });

            function addStudent() {
                var data = { Acct: $('Acct').value, Pwd: $('Pwd').value, Name: $('Name').value, Department: $('Department').value };
                callApi(api + 'AddStudent', data, function (r) {
                    $('msgTxt').textContent = r.status ? '新增成功: ' + data.Acct : r.msgTxt;
                });
            }
        </script>
    </form>
</body>
</html>
