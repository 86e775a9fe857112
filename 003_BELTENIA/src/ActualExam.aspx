<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ActualExam.aspx.cs" Inherits="BELTENIA.ActualExam" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>測驗</title>
    <script src="Scripts/common.js"></script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager runat="server" />
        <div id="menu"></div>
        <h2>測驗</h2>
        <table id="summary" border="1"></table>
        <ol id="questions"></ol>
        <button type="button" id="submit" onclick="submitExam()">交卷</button>
        <pre id="msgTxt"></pre>
        <script>
            var api = 'api/_ActualExam.ashx?Method=';
            var ExamId = new URLSearchParams(location.search).get('ExamId') || '';
            callApi(api + 'GetExamSummary', { ExamId: ExamId }, function (r) {
                if (r.status) showTable('summary', r.obj);
                else $('msgTxt').textContent = r.msgTxt;
            });
            callApi(api + 'GetQuestionList', { ExamId: ExamId }, function (r) {
                if (!r.status) return;
                r.obj.forEach(function (q) {
                    var li = document.createElement('li');
                    li.appendChild(document.createTextNode(q['題目內容'] + ' '));
                    var input = document.createElement('input');
                    input.name = 'answer';
                    input.setAttribute('data-qid', q['題目編號']);
                    li.appendChild(input);
                    $('questions').appendChild(li);
                });
            });

            function submitExam() {
                var pairs = [].map.call(document.getElementsByName('answer'), function (input) {
                    return { QId: Number(input.getAttribute('data-qid')), UserAns: input.value };
                });
                callApi(api + 'SubminExam', { ExamId: ExamId, Pairs: JSON.stringify(pairs) }, function (r) {
                    if (!r.status) {
                        $('msgTxt').textContent = r.msgTxt;
                        return;
                    }
                    $('submit').disabled = true;
                    $('msgTxt').innerHTML = '已交卷，<a href="ViewExamScore.aspx">檢視測驗成績</a>';
                });
            }
        </script>
    </form>
</body>
</html>
