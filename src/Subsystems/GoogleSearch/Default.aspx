<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Default.aspx.cs" Inherits="drariTro.GoogleSearch.Default" %>
<%@ Register TagPrefix="cc1" Namespace="Eaglet.Workroom.drariTro.Eltemex.AspDotNetPager" Assembly="drariTro.GoogleSearch" %>

<!DOCTYPE html PUBLIC "-//W3C//DTD XHTML 1.0 Transitional//EN" "http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd">
<html xmlns="http://www.w3.org/1999/xhtml">
<head id="Head1" runat="server">
    <title>档案搜索</title>
</head>
<body>
    <form id="form1" runat="server">
    <div>
        <asp:DropDownList ID="DropDownListType" runat="server" AutoPostBack="true">
            <asp:ListItem Value="Document">文档</asp:ListItem>
            <asp:ListItem Value="File">附件</asp:ListItem>
        </asp:DropDownList>
        <asp:DropDownList ID="DropDownListScope" runat="server" AutoPostBack="true" />
        <input type="hidden" id="AttachDeptName" runat="server" />
        <input type="hidden" id="AttachDeptId" runat="server" />
        <asp:TextBox ID="TextBoxSearch" runat="server" />
        <asp:DropDownList ID="DropDownListSearchType" runat="server" AutoPostBack="true">
            <asp:ListItem Value="Phrase">整句</asp:ListItem>
            <asp:ListItem Value="AllWords">全部词</asp:ListItem>
        </asp:DropDownList>
        <asp:DropDownList ID="DropDownListSort" runat="server" AutoPostBack="true">
            <asp:ListItem Value="Time">按时间</asp:ListItem>
            <asp:ListItem Value="Title">按标题</asp:ListItem>
        </asp:DropDownList>
        <asp:Button ID="ButtonSearch" runat="server" Text="搜索" OnClick="ButtonSearch_Click" />
    </div>
    <div>
        <asp:Label ID="LabelSql" runat="server" />
        <asp:Label ID="LabelDuration" runat="server" />
    </div>
    <asp:Table ID="TableList" runat="server" />
    <cc1:AspNetPager ID="AspNetPager" runat="server" PageSize="5" OnPageChanged="AspNetPager_PageChanged" />
    </form>
</body>
</html>
