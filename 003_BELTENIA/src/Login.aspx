<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Login.aspx.cs" Inherits="BELTENIA.Login" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>登入</title>
    <script src="Scripts/common.js"></script>
</head>
<body>
    <form id="form1" runat="server">
        <h2>登入</h2>
        <p>帳號 <input id="Acct" /></p>
        <p>密碼 <input id="Pwd" type="password" /></p>
        <p>
            <label><input type="radio" name="UserType" value="1" checked="checked" />老師</label>
            <label><input type="radio" name="UserType" value="2" />學生</label>
        </p>
        <button type="button" onclick="login()">登入</button>
        <p id="ErrMsg"></p>
        <script>
            function login() {
                var data = { Acct: $('Acct').value, Pwd: $('Pwd').value, UserType: document.querySelector('input[name=UserType]:checked').value };
                callApi('api/_Login.ashx?Method=LoginCheck', data, function (r) {
                    if (r.IsSuccess) location.href = r.Data;
                    else $('ErrMsg').textContent = r.ErrMsg;
                });
            }
        </script>
    </form>
</body>
</html>
