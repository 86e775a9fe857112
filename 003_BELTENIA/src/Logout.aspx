<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Logout.aspx.cs" Inherits="BELTENIA.Logout" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>登出</title>
    <script src="Scripts/common.js"></script>
</head>
<body>
    <form id="form1" runat="server">
        <p>登出中…</p>
    </form>
</body>
</html>
