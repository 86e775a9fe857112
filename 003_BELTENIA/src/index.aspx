<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="index.aspx.cs" Inherits="BELTENIA.index" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>線上測驗系統</title>
    <script src="Scripts/common.js"></script>
</head>
<body>
    <form id="form1" runat="server">
        <h2>線上測驗系統</h2>
        <p><a href="Login.aspx">登入</a></p>
    </form>
</body>
</html>
