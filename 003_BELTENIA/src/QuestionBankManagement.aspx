<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="QuestionBankManagement.aspx.cs" Inherits="BELTENIA.QuestionBankManagement" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>題庫管理</title>
    <script src="Scripts/common.js"></script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager runat="server" />
        <div id="menu"></div>
        <h2>題庫管理</h2>
        <table id="list" border="1"></table>
        <h3>題庫</h3>
        <p>編輯題庫 <select id="QuestionBankId" onchange="pick()"></select></p>
        <p>題庫名稱 <input id="QuestionBankName" /></p>
        <p>科目 <select id="SubjectId"></select></p>
        <p>難易度 <select id="Level"></select></p>
        <p>測驗時間 <input id="TestTime" type="number" /></p>
        <p>題目數量 <input id="QuestionCount" type="number" /></p>
        <button type="button" onclick="save('CreateQuestionBank')">新增題庫</button>
        <button type="button" onclick="save('UpdateQuestionBank')">更新題庫</button>
        <pre id="ErrMsg"></pre>
        <script>
            var api = 'api/_QuestionBankManagement.ashx?Method=';
            var fields = ['QuestionBankName', 'SubjectId', 'Level', 'TestTime', 'QuestionCount'];
            callApi(api + 'GetLevelList', {}, function (r) { fillSelect('Level', r.data, 'id', 'Descript'); });
            callApi(api + 'GetSubjectList', {}, function (r) { fillSelect('SubjectId', r.data, 'id', 'SubjectName'); });

            function load() {
                callApi(api + 'GetDataList', {}, function (r) { showTable('list', r.Data); });
                callApi(api + 'GetQuestionBankIdList', {}, function (r) { fillSelect('QuestionBankId', r.Data, 'id', 'id', '新題庫'); });
            }

            function pick() {
                if ($('QuestionBankId').value === '') return;
                callApi(api + 'GetQuestionBankInfo', { QBId: $('QuestionBankId').value }, function (r) {
                    fields.forEach(function (f) { $(f).value = r.Data[f]; });
                });
            }

            function save(method) {
                var data = { QuestionBankId: $('QuestionBankId').value };
                fields.forEach(function (f) { data[f] = $(f).value; });
                callApi(api + method, data, function (r) {
                    $('ErrMsg').textContent = r.IsSuccess ? '已儲存' : r.ErrMsg;
                    load();
                });
            }

            load();
        </script>
    </form>
</body>
</html>
