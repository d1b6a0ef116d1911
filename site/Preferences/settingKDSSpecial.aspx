<%@ Page Language="C#" AutoEventWireup="true" Inherits="Preferences_settingKDSSpecial" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>KDS Setting</title>
    <script type="text/javascript">
        function checkAll(listId, checked, eventTarget) {
            var boxes = document.getElementById(listId).getElementsByTagName('input');
            for (var i = 0; i < boxes.length; i++) {
                boxes[i].checked = checked;
            }
            __doPostBack(eventTarget, '');
        }

        function submitForm() {
            document.body.style.cursor = 'wait';
        }
    </script>
</head>
<body>
    <form id="frmSettingKDS" runat="server">
        <h2><asp:Label ID="Label1" runat="server" /></h2>
        <p>
            <asp:Label ID="Label3" runat="server" />
            <asp:DropDownList ID="ddListShop" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddListShop_SelectedIndexChanged" AppendDataBoundItems="true">
                <asp:ListItem Value="-1" Text="All Shop" />
            </asp:DropDownList>
        </p>
        <table>
            <tr valign="top">
                <td>
                    <asp:Label ID="Label4" runat="server" />
                    <a href="javascript:checkAll('chkListGroup', true, 'ListAllProductDept');">All</a>
                    <a href="javascript:checkAll('chkListGroup', false, 'ClearAllProductDept');">Clear</a>
                    <asp:Panel ID="panelGroup" runat="server" Height="200px" ScrollBars="Auto">
                        <asp:CheckBoxList ID="chkListGroup" runat="server" AutoPostBack="true" OnSelectedIndexChanged="chkListGroup_SelectedIndexChanged" />
                    </asp:Panel>
                </td>
                <td>
                    <asp:Label ID="Label5" runat="server" />
                    <a href="javascript:checkAll('chkListCategory', true, 'ListAllProduct');">All</a>
                    <a href="javascript:checkAll('chkListCategory', false, 'ClearAllProduct');">Clear</a>
                    <asp:Panel ID="panelCategory" runat="server" Height="200px" ScrollBars="Auto">
                        <asp:CheckBoxList ID="chkListCategory" runat="server" AutoPostBack="true" OnSelectedIndexChanged="chkListCategory_SelectedIndexChanged" />
                    </asp:Panel>
                </td>
                <td>
                    <asp:Label ID="Label6" runat="server" />
                    <asp:Panel ID="panelProduct" runat="server" Height="200px" ScrollBars="Auto">
                        <asp:CheckBoxList ID="chkListProduct" runat="server" />
                    </asp:Panel>
                </td>
            </tr>
        </table>
        <asp:Button ID="btnReport" runat="server" OnClick="btnReport_Click" />
        <div id="Div1" runat="server">
            <asp:Button ID="btnSave1" runat="server" Text="Save" OnClick="btnSave1_Click" />
        </div>
        <div id="showReport" runat="server"></div>
        <asp:Label ID="lbError" runat="server" ForeColor="Red" />
        <div id="Div2" runat="server">
            <asp:Button ID="btnSave2" runat="server" Text="Save" OnClick="btnSave2_Click" />
        </div>
    </form>
</body>
</html>
