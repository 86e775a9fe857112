<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="QuestionManagement.aspx.cs" Inherits="BELTENIA.QuestionManagement" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>題目管理</title>
    <script src="Scripts/common.js"></script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager runat="server" />
        <div id="menu"></div>
        <h2>題目管理</h2>
        <table id="list" border="1"></table>
        <h3>題目</h3>
        <p>編輯題目 <select id="QId" onchange="pick()"></select></p>
        <p>題目 <input id="Question" size="60" /></p>
        <p>答案 <input id="Ans" /></p>
        <p>難易度 <select id="Level"></select></p>
        <p>科目 <select id="SubjectId"></select></p>
        <button type="button" onclick="save('CreateQuestion')">新增題目</button>
        <button type="button" onclick="save('UpdateQuestion')">更新題目</button>
        <pre id="ErrMsg"></pre>
        <script>
            var api = 'api/_QuestionManagement.ashx?Method=';
            var fields = ['Question', 'Ans', 'Level', 'SubjectId'];
            callApi(api + 'GetLevelList', {}, function (r) { fillSelect('Level', r.data, 'id', 'Descript'); });
            callApi(api + 'GetSubjectList', {}, function (r) { fillSelect('SubjectId', r.data, 'id', 'SubjectName'); });

            function load() {
                callApi(api + 'GetDataList', {}, function (r) { showTable('list', r.Data); });
                callApi(api + 'GetQuestionIdList', {}, function (r) { fillSelect('QId', r.Data, 'id', 'id', '新題目'); });
            }

            function pick() {
                if ($('QId').value === '') return;
                callApi(api + 'GetQuestionInfo', { QId: $('QId').value }, function (r) {
                    fields.forEach(function (f) { $(f).value = r.Data[f]; });
                });
            }

            function save(method) {
                var data = { QId: $('QId').value };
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
