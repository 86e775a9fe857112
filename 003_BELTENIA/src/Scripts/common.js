// 每個頁面共用: 呼叫 api、建立選單、把資料顯示成表格與下拉選單
function $(id) { return document.getElementById(id); }

// 以表單格式 POST 到 api，把回傳的 JSON 交給 done；登入已結束 (logout) 時回到登入頁
function callApi(url, data, done) {
    var xhr = new XMLHttpRequest();
    xhr.open('POST', url);
    xhr.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
    xhr.onload = function () {
        var r = JSON.parse(xhr.responseText);
        if (r.msgTxt === 'logout' || r.Msg === 'logout' || r.ErrMsg === 'logout') {
            location.href = 'Login.aspx';
            return;
        }
        if (done) done(r);
    };
    var body = [];
    for (var k in data) body.push(encodeURIComponent(k) + '=' + encodeURIComponent(data[k]));
    xhr.send(body.join('&'));
}

// 選單: 依頁面名稱向 CreateMasterPage 取得選單項目
function buildMenu() {
    callApi('api/CreateMasterPage.ashx', { pageName: location.pathname.split('/').pop() }, function (items) {
        items.forEach(function (item) {
            var a = document.createElement('a');
            a.href = item.url;
            a.textContent = item.text;
            $('menu').appendChild(a);
            $('menu').appendChild(document.createTextNode(' | '));
        });
    });
}

// 把資料列顯示成表格；有 pick 時，點選一列就呼叫 pick(該列)
function showTable(id, rows, pick) {
    var table = $(id);
    table.innerHTML = '';
    if (!rows || rows.length === 0) return;
    var head = table.insertRow();
    Object.keys(rows[0]).forEach(function (col) { head.insertCell().outerHTML = '<th>' + col + '</th>'; });
    rows.forEach(function (row) {
        var tr = table.insertRow();
        Object.keys(row).forEach(function (col) { tr.insertCell().textContent = row[col] === null ? '' : row[col]; });
        if (pick) {
            tr.style.cursor = 'pointer';
            tr.onclick = function () { pick(row); };
        }
    });
}

// 把資料列放進下拉選單；有 blank 時，第一個選項是值為空的 blank
function fillSelect(id, rows, valueKey, textKey, blank) {
    $(id).innerHTML = blank ? '<option value="">' + blank + '</option>' : '';
    rows.forEach(function (row) {
        var option = document.createElement('option');
        option.value = row[valueKey];
        option.textContent = row[textKey];
        $(id).appendChild(option);
    });
}

// 測驗成績頁: 列出 GetExamScoreList 的測驗記錄，點選一筆就以 ShowExamResultDetail 顯示每題的結果
function showScores(api) {
    callApi(api + 'GetExamScoreList', {}, function (r) {
        showTable('list', r.Data, function (row) {
            callApi(api + 'ShowExamResultDetail', { ExamRecordId: row['測驗記錄編號'] }, function (d) { showTable('detail', d.data); });
        });
    });
}

document.addEventListener('DOMContentLoaded', function () { if ($('menu')) buildMenu(); });
