<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="UpdateStudentPersonalData.aspx.cs" Inherits="BELTENIA.UpdateStudentPersonalData" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>更新學生個人資料</title>
    <script src="Scripts/common.js"></script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager runat="server" />
        <div id="menu"></div>
        <h2>更新學生個人資料</h2>
        <p>姓名 <input id="Name" /></p>
        <p>科系 <select id="DepartmentId"></select></p>
        <p>密碼 <input id="Pwd" placeholder="不更改請留空" /></p>
        <button type="button" onclick="save()">儲存</button>
        <pre id="Msg"></pre>
        <script>
            var api = 'api/_UpdateStudentPersonalData.ashx?Method=';
            callApi(api + 'GetDepartmentList', {}, function (r) {
                fillSelect('DepartmentId', r.data, 'id', 'DepartmentName');
                callApi(api + 'GetStuData', {}, function (d) {
                    $('Name').value = d.Data.Name;
                    $('DepartmentId').value = d.Data.DepartmentId;
                });
            });

            function save() {
                var data = { Name: $('Name').value, DepartmentId: $('DepartmentId').value, Pwd: $('Pwd').value };
                callApi(api + 'UpdatePersonalData', data, function (r) {
                    $('Msg').textContent = r.Success ? '已儲存' : r.Msg;
                });
            }
        </script>
    </form>
</body>
</html>
