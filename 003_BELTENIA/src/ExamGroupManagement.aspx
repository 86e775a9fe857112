<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ExamGroupManagement.aspx.cs" Inherits="BELTENIA.ExamGroupManagement" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>測驗管理</title>
    <script src="Scripts/common.js"></script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager runat="server" />
        <div id="menu"></div>
        <h2>測驗管理</h2>
        <table id="list" border="1"></table>
        <h3>新增測驗</h3>
        <p>題庫 <select id="QBId"></select></p>
        <p>測驗類型 <select id="ExamTypeId"></select></p>
        <p>學生</p>
        <div id="students"></div>
        <button type="button" onclick="createExam()">新增測驗</button>
        <pre id="ErrMsg"></pre>
        <script>
            var api = 'api/_ExamGroupManagement.ashx?Method=';
            callApi(api + 'GetQuestionBankList', {}, function (r) { fillSelect('QBId', r.Data, '題庫編號', '題庫名稱', '請選擇'); });
            callApi(api + 'GetExamTypeList', {}, function (r) { fillSelect('ExamTypeId', r.Data, 'id', 'Descript', '請選擇'); });
            callApi(api + 'GetStuList', {}, function (r) {
                r.Data.forEach(function (s) {
                    var label = document.createElement('label');
                    label.innerHTML = '<input type="checkbox" name="StuId" value="' + s['學生編號'] + '" /> ';
                    label.appendChild(document.createTextNode(s['帳號'] + ' ' + s['姓名'] + ' (' + s['科系'] + ')'));
                    $('students').appendChild(label);
                    $('students').appendChild(document.createElement('br'));
                });
            });

            function load() {
                callApi(api + 'GetExamList', {}, function (r) { showTable('list', r.Data); });
            }

            function createExam() {
                var ids = [].map.call(document.querySelectorAll('input[name=StuId]:checked'), function (c) { return c.value; });
                callApi(api + 'CreateExam', { QBId: $('QBId').value, ExamTypeId: $('ExamTypeId').value, StuIds: ids.join(',') }, function (r) {
                    $('ErrMsg').textContent = r.IsSuccess ? '新增成功' : r.ErrMsg;
                    load();
                });
            }

            load();
        </script>
    </form>
</body>
</html>
