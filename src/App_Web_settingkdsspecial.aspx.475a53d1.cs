/*
 * Lets staff set, for each shop and product, up to four kitchen display steps (step number, KDS
 * station and printer), a summary display, and delay, warning and critical minutes, all stored in
 * kds_productsetting. A shop dropdown feeds cascading group, department and product checkbox
 * lists, and each rebuild records its full id list in Session. btnClick saves the checked ids to
 * Session, picks the product set, and renders an editable HTML grid into showReport. saveData
 * reads that grid back from the posted form, deletes the rows' old settings and inserts new ones,
 * then redirects to ?page=1. Page_Load on that URL restores the selections from Session and
 * renders the grid again.
 */
using System;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Profile;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Text;
using POSMySQL.POSControl;
using BackOfficeClass.Configuration;
using ClsGenTable;
using ClsService;

public class Preferences_settingKDSSpecial : System.Web.UI.Page
{
    #region Initialize Components
    /// <summary>
    /// Control fields are bound by name to the server controls in the page markup. The shop
    /// dropdown and the three checkbox lists drive the selection, showReport receives the generated
    /// grid HTML, and lbError shows caught exception messages.
    /// </summary>
    protected HtmlHead Head1;
    protected Label Label1;
    protected Label Label3;
    protected DropDownList ddListShop;
    protected Label Label4;
    protected CheckBoxList chkListGroup;
    protected Panel panelGroup;
    protected Label Label5;
    protected CheckBoxList chkListCategory;
    protected Panel panelCategory;
    protected Label Label6;
    protected CheckBoxList chkListProduct;
    protected Panel panelProduct;
    protected Button btnReport;
    protected Button btnSave1;
    protected HtmlGenericControl Div1;
    protected HtmlGenericControl showReport;
    protected Label lbError;
    protected Button btnSave2;
    protected HtmlGenericControl Div2;
    protected HtmlForm frmSettingKDS;

    /// <summary>
    /// Page_Load replaces this with the connection from db.EstablishConnection. Because of this
    /// initial instance, Page_Unload's Close still has an object when that step is never reached.
    /// </summary>
    private MySql.Data.MySqlClient.MySqlConnection conn = new MySql.Data.MySqlClient.MySqlConnection();
    private POSMySQL.POSControl.CDBUtil db = new POSMySQL.POSControl.CDBUtil();
    private genTable generate = new genTable();
    /// <summary>
    /// Only used for its getProperty call, made before the grid is generated.
    /// </summary>
    private PropertyService property = new PropertyService();
    private ClsUtils.Utils util = new ClsUtils.Utils();
    protected System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return (System.Web.Profile.DefaultProfile)this.Context.Profile;
        }
    }

    protected ASP.GlobalParam ApplicationInstance
    {
        get
        {
            return (ASP.GlobalParam)this.Context.ApplicationInstance;
        }
    }
    #endregion
    #region Initialize
    /// <summary>
    /// Supplies the shop list for the dropdown, filtered by the staff role held in Session.
    /// </summary>
    BackOfficeClass.Configuration.CCategory getInfo = new CCategory();
    /// <summary>
    /// Holds the last JavaScript snippet handed to RegisterClientScriptBlock, either an alert alone
    /// or an alert followed by a redirect.
    /// </summary>
    public string script = "";
    /// <summary>
    /// Background colour of the grid's column header row.
    /// </summary>
    public string columnHeaderColor = "#507093";
    public string summaryColor = "#EBEBEB";
    #endregion

    /// <summary>
    /// Runs on every request. It clears the error label, applies the language labels, hides both
    /// save buttons and opens the connection. On a first visit it builds the lists, and when a page
    /// query value is present it restores the checked items from Session and renders that grid
    /// page. On a postback it handles a few named event targets that rebuild or clear the
    /// department and product lists. Any exception only sets lbError to its message.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        lbError.Text = "";
        // A missing language defaults to 2, which selects the Thai texts throughout the page; any
        // other value selects the English ones.
        if (Session["LangID"] == null)
        {
            Session["LangID"] = 2;
        }
        
        try
        {
            int lang = Convert.ToInt32(Session["LangID"]);

            setTheme(lang);

            // The buttons are hidden here so they are visible only on responses where
            // createKDSProductSettingTable renders a grid with products.
            btnSave1.Visible = false;
            btnSave2.Visible = false;

            // This must run before any list is built, because every query helper passes conn to
            // db.List.
            conn = db.EstablishConnection();

            if (!IsPostBack)
            {
                // The first build lists groups from all shops ("-1"), whatever shop the dropdown
                // shows. The cascade then fills the department and product lists and the
                // ListAllGroup, ListAllDept and ListAllProduct session keys.
                createDDListShop();
                createChkListProductGroup("-1");

                // The page value comes from the pager links and from the redirect after a save.
                // Both rely on the Session keys written by btnClick; if they are absent, ToString
                // on null throws and the catch below reports it.
                if (Request.QueryString.Get("page") != null)
                {
                    int page = Convert.ToInt32(Request.QueryString.Get("page"));

                    string shopId = Session["shopID"].ToString();
                    // btnClick stores these lists as quoted ids such as "'3','5'", so splitting
                    // gives "'3'" and "'5'".
                    string[] groupId = Session["productGroupID"].ToString().Split(',');
                    string[] deptId = Session["productDeptID"].ToString().Split(',');
                    string[] productId = Session["productID"].ToString().Split(',');

                    // An empty Session list leaves every item unchecked. A first element of "-1"
                    // checks every item. Otherwise each entry loses its surrounding quotes through
                    // Substring(1, Length - 2), so "'12'" becomes "12", and is compared with the
                    // item values; ids with no matching item are ignored.
                    if (Session["productGroupID"].ToString() != "")
                    {
                        if (groupId[0] == "-1")
                        {
                            for (int i = 0; i < chkListGroup.Items.Count; i++)
                            {
                                chkListGroup.Items[i].Selected = true;
                            }
                        }
                        else
                        {
                            for (int i = 0; i < groupId.Length; i++)
                            {
                                for (int j = 0; j < chkListGroup.Items.Count; j++)
                                {
                                    // An entry shorter than two characters makes Substring throw,
                                    // and the outer catch then shows the message.
                                    if (groupId[i].Substring(1, groupId[i].Length - 2) == chkListGroup.Items[j].Value)
                                    {
                                        chkListGroup.Items[j].Selected = true;
                                    }
                                }
                            }
                        }
                    }

                    if (Session["productDeptID"].ToString() != "")
                    {
                        if (deptId[0] == "-1")
                        {
                            for (int i = 0; i < chkListCategory.Items.Count; i++)
                            {
                                chkListCategory.Items[i].Selected = true;
                            }
                        }
                        else
                        {
                            for (int i = 0; i < deptId.Length; i++)
                            {
                                for (int j = 0; j < chkListCategory.Items.Count; j++)
                                {
                                    if (deptId[i].Substring(1, deptId[i].Length - 2) == chkListCategory.Items[j].Value)
                                    {
                                        chkListCategory.Items[j].Selected = true;
                                    }
                                }
                            }
                        }
                    }

                    if (Session["productID"].ToString() != "")
                    {
                        if (productId[0] == "-1")
                        {
                            for (int i = 0; i < chkListProduct.Items.Count; i++)
                            {
                                chkListProduct.Items[i].Selected = true;
                            }
                        }
                        else
                        {
                            for (int i = 0; i < productId.Length; i++)
                            {
                                for (int j = 0; j < chkListProduct.Items.Count; j++)
                                {
                                    if (productId[i].Substring(1, productId[i].Length - 2) == chkListProduct.Items[j].Value)
                                    {
                                        chkListProduct.Items[j].Selected = true;
                                    }
                                }
                            }
                        }
                    }

                    DataTable dtRsProductLevel = new DataTable();
                    DataTable dtRsProductGroup = new DataTable();
                    DataTable dtRsProductDept = new DataTable();
                    DataTable dtRsProduct = new DataTable();
                    DataTable dtRsKDS = new DataTable();
                    DataTable dtRsPrinter = new DataTable();
                    DataTable dtRs = new DataTable();
                    string shopName = "";

                    // A shop id of "-1" returns every shop; any other id must match a row, or
                    // Rows[0] throws and the catch reports it.
                    dtRsProductLevel = getProductLevelData(shopId);
                    if (shopId != "-1")
                    {
                        shopName = dtRsProductLevel.Rows[0]["ProductLevelName"].ToString();
                    }
                    else
                    {
                        if (lang == 2)
                        {
                            shopName = "ทุกร้านค้า";
                        }
                        else
                        {
                            shopName = "All Shop";
                        }
                    }

                    // Picks the product set from the most specific selection: products beat
                    // departments, and departments beat groups. For example, if only groups '1'
                    // and '2' are checked, the products are found through productdept where
                    // ProductGroupID IN('1','2'). If nothing is checked, an alert is shown and no
                    // grid is built. The same rules apply in btnClick.
                    if ((Session["productGroupID"].ToString() != "") &&
                        (Session["productDeptID"].ToString() == "") &&
                        (Session["productID"].ToString() == ""))
                    {
                        getProductGroupData(Session["productGroupID"].ToString());

                        // "-1" is replaced by the ListAllGroup list here because the group-based
                        // product query treats only an empty string as "no filter".
                        if (Session["productGroupID"].ToString() == "-1")
                        {
                            getProductDeptDataFromGroup(Session["ListAllGroup"].ToString());
                            dtRsProduct = getProductDataFromGroup(Session["ListAllGroup"].ToString());
                        }
                        else
                        {
                            getProductDeptDataFromGroup(Session["productGroupID"].ToString());
                            dtRsProduct = getProductDataFromGroup(Session["productGroupID"].ToString());
                        }
                    }
                    else if ((Session["productDeptID"].ToString() != "") &&
                        (Session["productID"].ToString() == ""))
                    {
                        // A department selection with no group selection falls back to every group
                        // listed for the current shop.
                        if (Session["productGroupID"].ToString() == "")
                        {
                            getProductGroupData(Session["ListAllGroup"].ToString());
                        }
                        else
                        {
                            getProductGroupData(Session["productGroupID"].ToString());
                        }
                        getProductDeptData(Session["productDeptID"].ToString());
                        dtRsProduct = getProductDataFromDept(Session["productDeptID"].ToString());
                    }
                    else if (Session["productID"].ToString() != "")
                    {
                        if (Session["productGroupID"].ToString() == "")
                        {
                            getProductGroupData(Session["ListAllGroup"].ToString());
                        }
                        else
                        {
                            getProductGroupData(Session["productGroupID"].ToString());
                        }
                        if (Session["productDeptID"].ToString() == "")
                        {
                            getProductDeptData(Session["ListAllDept"].ToString());
                        }
                        else
                        {
                            getProductDeptData(Session["productDeptID"].ToString());
                        }
                        dtRsProduct = getProductData(Session["productID"].ToString());
                    }
                    else
                    {
                        if (lang == 2)
                        {
                            script = string.Format("alert('{0}');", "ไม่มีการเลือกข้อมูลกลุ่มสินค้า");
                        }
                        else
                        {
                            script = string.Format("alert('{0}');", "Please select product group.");
                        }
                        // The alert is sent as a script block. The return skips grid rendering, so
                        // the save buttons stay hidden.
                        Page.ClientScript.RegisterClientScriptBlock(Page.GetType(), "Alert", script, true);
                        return;
                    }

                    // These three tables and the product set feed the grid builder. Stored
                    // settings are limited to the chosen shop and to the products about to be
                    // shown.
                    dtRsKDS = getKDSData();
                    dtRsPrinter = getPrinterData();
                    dtRs = getKDSProductSettingData(shopId, dtRsProduct);

                    createKDSProductSettingTable(dtRsProductLevel, dtRsKDS, dtRsPrinter, dtRsProduct, dtRs, lang, page, shopName);
                }
            }
            else
            {
                string eventSource = "";
                string eventArgument = "";

                // A missing event target or argument is treated as empty. Only the target names
                // below are acted on; any other target leaves the lists as they are, and the
                // control event handlers then run as usual.
                if (Request[postEventSourceID] == null)
                {
                    eventSource = string.Empty;
                }
                else
                {
                    eventSource = Request[postEventSourceID];
                }

                if (Request[postEventArgumentID] == null)
                {
                    eventArgument = string.Empty;
                }
                else
                {
                    eventArgument = Request[postEventArgumentID];
                }

                // ListAllProductDept rebuilds the department list from every group last listed
                // (ListAllGroup), which also rebuilds the products. With no groups listed, both
                // lists are emptied. ClearAllProductDept empties both lists without querying.
                if (eventSource == "ListAllProductDept")
                {
                    if (Session["ListAllGroup"].ToString() != "")
                    {
                        createChkListProductDept(Session["ListAllGroup"].ToString());
                    }
                    else
                    {
                        chkListCategory.Items.Clear();
                        chkListProduct.Items.Clear();
                    }
                }
                else if (eventSource == "ClearAllProductDept")
                {
                    chkListCategory.Items.Clear();
                    chkListProduct.Items.Clear();
                }

                // This check is separate from the department check above, so one postback can
                // affect both lists. ListAllProduct rebuilds the products from every department
                // last listed.
                if (eventSource == "ListAllProduct")
                {
                    createChkListProduct(Session["ListAllDept"].ToString());
                }
                else if (eventSource == "ClearAllProduct")
                {
                    chkListProduct.Items.Clear();
                }
            }

        }
        catch (Exception error)
        {
            lbError.Text = error.Message;
        }
    }

    /// <summary>
    /// Each request opens its own connection in Page_Load, and this closes it when the page is
    /// unloaded.
    /// </summary>
    protected void Page_Unload(object sender, EventArgs e)
    {
        conn.Close();
    }

    #region General Method
    /// <summary>
    /// Language 2 gets the Thai labels and button text and every other value gets English; the
    /// title text is the same in both.
    /// </summary>
    protected void setTheme(int lang)
    {
      
        if (lang == 2)
        {
            Label1.Text = "KDS Setting";

            Label3.Text = "ระบุร้านค้า :";
            Label4.Text = "ระบุกลุ่มสินค้า";
            Label5.Text = "ระบุหมวดสินค้า";
            Label6.Text = "ระบุสินค้า";

            btnReport.Text = "เรียกดู";
        }
        else
        {
            Label1.Text = "KDS Setting";
           
            Label3.Text = "Shop :";
            Label4.Text = "Product Group";
            Label5.Text = "Product Dept";
            Label6.Text = "Product";

            btnReport.Text = "Create Report";
        }
    }

    /// <summary>
    /// GetProductLevelAccess is called with -999 and the session staff role; Convert.ToInt32 turns
    /// a missing role into 0. Each item shows ProductLevelName and carries ProductLevelID as its
    /// value.
    /// </summary>
    protected void createDDListShop()
    {
        DataTable dtData = new DataTable();
        dtData = getInfo.GetProductLevelAccess(-999, Convert.ToInt32(Session["StaffRole"]), conn);

        ddListShop.DataSource = dtData;
        ddListShop.DataTextField = "ProductLevelName";
        ddListShop.DataValueField = "ProductLevelID";
        ddListShop.DataBind();
    }

    /// <summary>
    /// First link of the cascade. It binds the non-deleted groups, optionally limited to the given
    /// shop ids, and records their ids unquoted in ListAllGroup (for example "4,7,9"). It then
    /// builds the department list from exactly those groups. With no groups, ListAllGroup becomes
    /// "" and both lower lists are cleared, while ListAllDept keeps its earlier value.
    /// </summary>
    protected void createChkListProductGroup(string shopId)
    {
        string listProductGroupId = "";
        string sql = "SELECT * FROM productgroup WHERE deleted = 0";

        if (shopId != "-1")
        {
            sql += " and ProductLevelID in(" + shopId + ")";
        }

        DataTable data = db.List(sql, conn);

        chkListGroup.DataSource = data;
        chkListGroup.DataTextField = "ProductGroupName";
        chkListGroup.DataValueField = "ProductGroupID";
        chkListGroup.DataBind();

        int count = 0;

        // The counter puts commas only between ids, so rows with ids 4, 7 and 9 give "4,7,9". The
        // other list builders in this page use the same pattern.
        for (int i = 0; i < data.Rows.Count; i++)
        {
            count++;
            if (count != 1)
            {
                listProductGroupId += ",";
            }
            listProductGroupId += data.Rows[i]["ProductGroupID"].ToString();
        }

        if (listProductGroupId != "")
        {
            Session["ListAllGroup"] = listProductGroupId;

            createChkListProductDept(listProductGroupId);
        }
        else
        {
            Session["ListAllGroup"] = listProductGroupId;
            chkListCategory.Items.Clear();
            chkListProduct.Items.Clear();
        }
    }

    /// <summary>
    /// groupId may be the unquoted ListAllGroup list or a quoted list of checked groups; both work
    /// inside IN(...). The method records every listed department id in ListAllDept and builds the
    /// product list from all of them. With no departments, ListAllDept becomes "" and the product
    /// list is cleared.
    /// </summary>
    protected void createChkListProductDept(string groupId)
    {
        string listProductDeptId = "";
        string sql = "SELECT * FROM productdept WHERE deleted = 0";

        if (groupId != "-1")
        {
            sql += " and ProductGroupID in(" + groupId + ")";
        }

        DataTable data = db.List(sql, conn);

        chkListCategory.DataSource = data;
        chkListCategory.DataTextField = "ProductDeptName";
        chkListCategory.DataValueField = "ProductDeptID";
        chkListCategory.DataBind();

        int count = 0;

        for (int i = 0; i < data.Rows.Count; i++)
        {
            count++;
            if (count != 1)
            {
                listProductDeptId += ",";
            }
            listProductDeptId += data.Rows[i]["ProductDeptID"].ToString();
        }

        if (listProductDeptId != "")
        {
            Session["ListAllDept"] = listProductDeptId;

            createChkListProduct(listProductDeptId);
        }
        else
        {
            Session["ListAllDept"] = listProductDeptId;
            chkListProduct.Items.Clear();
            chkListProduct.Items.Clear();
        }
    }

    /// <summary>
    /// Last link of the cascade. It binds the products of the given departments and always records
    /// their ids in ListAllProduct, even when that list is empty; nothing further is rebuilt.
    /// </summary>
    protected void createChkListProduct(string deptId)
    {
        string listProductId = "";
        string sql = "SELECT * FROM products WHERE deleted = 0";

        if (deptId != "-1")
        {
            sql += " and ProductDeptID in(" + deptId + ")";
        }

        DataTable data = db.List(sql, conn);

        chkListProduct.DataSource = data;
        chkListProduct.DataTextField = "ProductName";
        chkListProduct.DataValueField = "ProductID";
        chkListProduct.DataBind();

        int count = 0;

        for (int i = 0; i < data.Rows.Count; i++)
        {
            count++;
            if (count != 1)
            {
                listProductId += ",";
            }
            listProductId += data.Rows[i]["ProductID"].ToString();
        }

        Session["ListAllProduct"] = listProductId;
    }
    #endregion

    #region Create Report
    /// <summary>
    /// The button only delegates, so all report building goes through btnClick.
    /// </summary>
    protected void btnReport_Click(object sender, EventArgs e)
    {
        btnClick();
    }

    /// <summary>
    /// Copies the current shop and checked ids into Session so that pager links and the redirect
    /// after a save can rebuild the same grid, then always renders page 1.
    /// </summary>
    protected void btnClick()
    {
        showReport.InnerHtml = "";
        string shopId = "";
        string groupId = "";
        string deptId = "";
        string productId = "";
        int lang = Convert.ToInt32(Session["LangID"]);
        int page = 1;

        shopId = ddListShop.SelectedValue;
        Session["shopID"] = shopId;

        int count = 0;

        // Builds a quoted, comma-separated list of the checked values. For example, groups 3 and 5
        // checked give "'3','5'"; none checked gives "". Page_Load strips these quotes when it
        // restores checks.
        for (int i = 0; i < chkListGroup.Items.Count; i++)
        {
            if (chkListGroup.Items[i].Selected)
            {
                count++;
                if (count != 1)
                {
                    groupId += ",";
                }
                groupId += "'" + chkListGroup.Items[i].Value + "'";
            }
        }
        Session["productGroupID"] = groupId;

        count = 0;

        for (int i = 0; i < chkListCategory.Items.Count; i++)
        {
            if (chkListCategory.Items[i].Selected)
            {
                count++;
                if (count != 1)
                {
                    deptId += ",";
                }
                deptId += "'" + chkListCategory.Items[i].Value + "'";
            }
        }
        Session["productDeptID"] = deptId;

        count = 0;

        for (int i = 0; i < chkListProduct.Items.Count; i++)
        {
            if (chkListProduct.Items[i].Selected)
            {
                count++;
                if (count != 1)
                {
                    productId += ",";
                }
                productId += "'" + chkListProduct.Items[i].Value + "'";
            }
        }
        Session["productID"] = productId;

        DataTable dtRsProductLevel = new DataTable();
        DataTable dtRsProductGroup = new DataTable();
        DataTable dtRsProductDept = new DataTable();
        DataTable dtRsProduct = new DataTable();
        DataTable dtRsKDS = new DataTable();
        DataTable dtRsPrinter = new DataTable();
        DataTable dtRs = new DataTable();
        string shopName = "";
        dtRsProductLevel = getProductLevelData(shopId);
        // Same shop-name rule as in Page_Load: "-1" shows an "all shops" label and any other id
        // takes its row's name.
        if (shopId != "-1")
        {
            shopName = dtRsProductLevel.Rows[0]["ProductLevelName"].ToString();
        }
        else
        {
            if (lang == 2)
            {
                shopName = "ทุกร้านค้า";
            }
            else
            {
                shopName = "All Shop";
            }
        }

        // Same priority as Page_Load: checked products win, then checked departments, then checked
        // groups, and with none checked only an alert is shown.
        if ((groupId != "") &&
            (deptId == "") &&
            (productId == ""))
        {
            getProductGroupData(groupId);

            if (groupId == "-1")
            {
                getProductDeptDataFromGroup(Session["ListAllGroup"].ToString());
                dtRsProduct = getProductDataFromGroup(Session["ListAllGroup"].ToString());
            }
            else
            {
                getProductDeptDataFromGroup(groupId);
                dtRsProduct = getProductDataFromGroup(groupId);
            }
        }
        else if ((deptId != "") &&
            (productId == ""))
        {
            if (groupId == "")
            {
                getProductGroupData(Session["ListAllGroup"].ToString());
            }
            else
            {
                getProductGroupData(groupId);
            }
            getProductDeptData(deptId);
            dtRsProduct = getProductDataFromDept(deptId);
        }
        else if (productId != "")
        {
            if (groupId == "")
            {
                getProductGroupData(Session["ListAllGroup"].ToString());
            }
            else
            {
                getProductGroupData(groupId);
            }
            if (deptId == "")
            {
                getProductDeptData(Session["ListAllDept"].ToString());
            }
            else
            {
                getProductDeptData(deptId);
            }
            dtRsProduct = getProductData(productId);
        }
        else
        {
            if (lang == 2)
            {
                script = string.Format("alert('{0}');", "ไม่มีการเลือกข้อมูลสินค้า");
            }
            else
            {
                script = string.Format("alert('{0}');", "Please select product.");
            }
            Page.ClientScript.RegisterClientScriptBlock(Page.GetType(), "Alert", script, true);
            return;
        }

        // The grid builder needs the KDS list and printer list for its dropdowns, and the stored
        // settings to preselect them.
        dtRsKDS = getKDSData();
        dtRsPrinter = getPrinterData();
        dtRs = getKDSProductSettingData(shopId, dtRsProduct);

        createKDSProductSettingTable(dtRsProductLevel, dtRsKDS, dtRsPrinter, dtRsProduct, dtRs, lang, page, shopName);
    }

    /// <summary>
    /// Rebinding to the newly selected shop's groups also rebuilds the departments and products, so
    /// all earlier checks are lost.
    /// </summary>
    protected void ddListShop_SelectedIndexChanged(object sender, EventArgs e)
    {
        createChkListProductGroup(ddListShop.SelectedValue);
    }

    /// <summary>
    /// Rebuilds the product list from the checked departments only, or clears it when none are
    /// checked. ListAllDept is not changed here, so a later ListAllProduct postback still uses
    /// every department.
    /// </summary>
    protected void chkListCategory_SelectedIndexChanged(object sender, EventArgs e)
    {
        string listProductDeptId = "";
        int count = 0;

        for (int i = 0; i < chkListCategory.Items.Count; i++)
        {
            if (chkListCategory.Items[i].Selected)
            {
                count++;
                if (count != 1)
                {
                    listProductDeptId += ",";
                }
                listProductDeptId += "'" + chkListCategory.Items[i].Value + "'";
            }
        }
        if (listProductDeptId != "")
        {
            createChkListProduct(listProductDeptId);
        }
        else
        {
            chkListProduct.Items.Clear();
        }
    }

    /// <summary>
    /// Rebuilds departments, and through the cascade products and ListAllDept, from the checked
    /// groups. When no group is checked only the department list is cleared and the product list
    /// keeps its items.
    /// </summary>
    protected void chkListGroup_SelectedIndexChanged(object sender, EventArgs e)
    {
        string listProductGroupId = "";
        int count = 0;

        for (int i = 0; i < chkListGroup.Items.Count; i++)
        {
            if (chkListGroup.Items[i].Selected)
            {
                count++;
                if (count != 1)
                {
                    listProductGroupId += ",";
                }
                listProductGroupId += "'" + chkListGroup.Items[i].Value + "'";
            }
        }
        if (listProductGroupId != "")
        {
            createChkListProductDept(listProductGroupId);
        }
        else
        {
            chkListCategory.Items.Clear();
        }
    }
    #endregion

    #region Query Data
    /// <summary>
    /// The query helpers share one shape: a fixed deleted = 0 condition plus an optional IN(...)
    /// with the caller's list spliced in. For shops, "-1" means no filter.
    /// </summary>
    protected DataTable getProductLevelData(string shopId)
    {
        string sql = "SELECT * FROM productlevel WHERE deleted=0";
        DataTable dt = new DataTable();

        if (shopId != "-1")
        {
            sql += "\r\n AND ProductLevelID IN(" + shopId + ")";
        }

        dt = db.List(sql, conn);

        return dt;
    }

    /// <summary>
    /// "-1" means every group; any other value must be a non-empty id list, because an empty IN()
    /// is not valid SQL.
    /// </summary>
    protected DataTable getProductGroupData(string groupId)
    {
        string sql = "SELECT * FROM productgroup WHERE deleted=0";
        DataTable dt = new DataTable();

        if (groupId != "-1")
        {
            sql += "\r\n AND ProductGroupID IN(" + groupId + ")";
        }

        dt = db.List(sql, conn);

        return dt;
    }

    protected DataTable getProductDeptData(string deptId)
    {
        string sql = "SELECT * FROM productdept WHERE deleted = 0";
        DataTable dt = new DataTable();

        if (deptId != "-1")
        {
            sql += "\r\n AND ProductDeptID IN(" + deptId + ")";
        }

        dt = db.List(sql, conn);

        return dt;
    }

    /// <summary>
    /// Unlike getProductDeptData, the no-filter value here is the empty string rather than "-1".
    /// </summary>
    protected DataTable getProductDeptDataFromGroup(string groupId)
    {
        string sql = "SELECT * FROM productdept WHERE deleted = 0";
        DataTable dt = new DataTable();

        if (groupId != "")
        {
            sql += "\r\n AND ProductGroupID IN(" + groupId + ")";
        }

        dt = db.List(sql, conn);

        return dt;
    }

    /// <summary>
    /// "-1" means every product; otherwise the quoted ids from btnClick are matched against
    /// ProductID.
    /// </summary>
    protected DataTable getProductData(string productId)
    {
        string sql = "SELECT * FROM products WHERE deleted = 0";
        DataTable dt = new DataTable();

        if (productId != "-1")
        {
            sql += "\r\n AND ProductID IN(" + productId + ")";
        }

        dt = db.List(sql, conn);

        return dt;
    }

    /// <summary>
    /// An empty deptId returns every non-deleted product.
    /// </summary>
    protected DataTable getProductDataFromDept(string deptId)
    {
        string sql = "SELECT * FROM products WHERE deleted = 0";
        DataTable dt = new DataTable();

        if (deptId != "")
        {
            sql += "\r\n AND ProductDeptID IN(" + deptId + ")";
        }

        dt = db.List(sql, conn);

        return dt;
    }

    /// <summary>
    /// Products are joined to their department to filter by ProductGroupID, and an empty groupId
    /// applies no group filter. Later code reads only ProductID, ProductCode and ProductName from
    /// these rows.
    /// </summary>
    protected DataTable getProductDataFromGroup(string groupId)
    {
        string sql = "SELECT *";
        sql += "\r\n FROM products AS p";
        sql += "\r\n JOIN productdept AS pd ON(p.ProductDeptID=pd.ProductDeptID)";
        sql += "\r\n WHERE p.deleted=0";
        DataTable dt = new DataTable();

        if (groupId != "")
        {
            sql += "\r\n AND pd.ProductGroupID IN(" + groupId + ")";
        }

        dt = db.List(sql, conn);

        return dt;
    }

    /// <summary>
    /// SQL evaluates AND before OR, so the condition reads (Deleted = 0 AND PrinterID &gt; 0) OR
    /// PrinterID = -1, and the -1 row is returned whatever its Deleted value. The rows supply
    /// PrinterID and PrinterName for the dropdowns.
    /// </summary>
    protected DataTable getPrinterData()
    {
        string sql = "SELECT * FROM printers WHERE Deleted = 0 AND PrinterID > 0 OR PrinterID = -1";
        DataTable dt = new DataTable();

        dt = db.List(sql, conn);

        return dt;
    }

    /// <summary>
    /// KDS stations are computername rows with ComputerType 3; the grid uses their KDSID and
    /// ComputerName columns.
    /// </summary>
    protected DataTable getKDSData()
    {
        string sql = "SELECT * FROM computername WHERE Deleted = 0 AND ComputerType = 3";
        DataTable dt = new DataTable();

        dt = db.List(sql, conn);

        return dt;
    }

    /// <summary>
    /// WHERE 1=1 lets each optional condition be appended with AND. The product filter is built
    /// from rsProduct's ids. When rsProduct is empty there is no product filter, so every setting
    /// for the shop comes back, but the grid then shows only the no-data row. Rows are ordered by
    /// shop, product and KDSStep.
    /// </summary>
    protected DataTable getKDSProductSettingData(string shopId, DataTable rsProduct)
    {
        string sql = "";
        string productId = "";
        int count = 0;
        DataTable dt = new DataTable();

        sql = "SELECT *";
        sql += "\r\n FROM kds_productsetting AS kds";
        sql += "\r\n WHERE 1=1";

        if (shopId != "-1")
        {
            sql += "\r\n AND kds.ProductLevelID = " + shopId;
        }
        if (rsProduct.Rows.Count > 0)
        {
            for (int i = 0; i < rsProduct.Rows.Count; i++)
            {
                count++;
                if (count != 1)
                {
                    productId += ",";
                }
                productId += rsProduct.Rows[i]["ProductID"].ToString();
            }
            sql += "\r\n AND kds.ProductID IN(" + productId + ")";
        }

        sql += "\r\n ORDER BY kds.ProductLevelID,kds.ProductID,kds.KDSStep";

        dt = db.List(sql, conn);

        return dt;
    }
    #endregion

    #region Save Data
    /// <summary>
    /// Both save buttons share saveData, so they behave the same wherever they sit on the page.
    /// </summary>
    protected void btnSave1_Click(object sender, EventArgs e)
    {
        saveData();
    }

    protected void btnSave2_Click(object sender, EventArgs e)
    {
        saveData();
    }

    /// <summary>
    /// Renders the grid and shows both save buttons only when there are products, undoing the hide
    /// that Page_Load applies on every request.
    /// </summary>
    protected void createKDSProductSettingTable(DataTable rsShop, DataTable rsKDS, DataTable rsPrinter, DataTable rsProduct, DataTable rs, int lang, int page, string shopName)
    {
        StringBuilder result = new StringBuilder();
        result = genKDSProductSettingTable(rsShop, rsKDS, rsPrinter, rsProduct, rs, lang, page, shopName);

        if (rsProduct.Rows.Count > 0)
        {
            btnSave1.Visible = true;
            btnSave2.Visible = true;
        }
        else
        {
            btnSave1.Visible = false;
            btnSave2.Visible = false;
        }

        showReport.InnerHtml = result.ToString();
    }

    /// <summary>
    /// Reads the grid's posted fields. Each rendered row has one input of every field name, and
    /// Request.Form joins same-named values with commas in page order, so index i of every split
    /// array refers to the same grid row. All old settings for the posted rows are deleted and the
    /// new ones inserted in one SQL batch; a duplicate step and KDS pair anywhere stops the whole
    /// save.
    /// </summary>
    protected void saveData()
    {
        try
        {
            StringBuilder sql = new StringBuilder();
            string rowId = "";
            string listProduct = "";
            string delayMinutes = "";
            string warningTime = "";
            string criticalTime = "";
            string step1 = "";
            string step2 = "";
            string step3 = "";
            string step4 = "";
            string kds1 = "";
            string kds2 = "";
            string kds3 = "";
            string kds4 = "";
            string kdsSummary = "";
            string printer1 = "";
            string printer2 = "";
            string printer3 = "";
            string printer4 = "";
            string printerSummary = "";
            int lang = Convert.ToInt32(Session["LangID"]);
            int count = 0;
            bool duplicate = false;

            // Request.Form returns null for a field that was not posted, for example when no grid
            // was rendered, and ToString then throws into the catch below.
            rowId = Request.Form["hdRowID"].ToString();
            delayMinutes = Request.Form["txtDelay"].ToString();
            warningTime = Request.Form["txtWarning"].ToString();
            criticalTime = Request.Form["txtCritical"].ToString();
            step1 = Request.Form["step_1"].ToString();
            step2 = Request.Form["step_2"].ToString();
            step3 = Request.Form["step_3"].ToString();
            step4 = Request.Form["step_4"].ToString();
            kds1 = Request.Form["kds_1"].ToString();
            kds2 = Request.Form["kds_2"].ToString();
            kds3 = Request.Form["kds_3"].ToString();
            kds4 = Request.Form["kds_4"].ToString();
            kdsSummary = Request.Form["kds_summary"].ToString();
            printer1 = Request.Form["printer_1"].ToString();
            printer2 = Request.Form["printer_2"].ToString();
            printer3 = Request.Form["printer_3"].ToString();
            printer4 = Request.Form["printer_4"].ToString();
            printerSummary = Request.Form["printer_summary"].ToString();

            // Row ids have the form "shop_product"; for example "3_10,3_11" gives "3_10" and
            // "3_11". Each one is split on '_' and parsed as a number below.
            string[] ListRowID = rowId.Split(',');
            // Numeric fields are normalised through splitSqlNumbers before they are spliced into
            // SQL. A blank text box gives an empty entry, which stays "" here and becomes "0" per
            // row below.
            string[] ListDelay = splitSqlNumbers(delayMinutes, ',');
            string[] ListWarning = splitSqlNumbers(warningTime, ',');
            string[] ListCritical = splitSqlNumbers(criticalTime, ',');

            string[] ListStep1 = splitSqlNumbers(step1, ',');
            string[] ListStep2 = splitSqlNumbers(step2, ',');
            string[] ListStep3 = splitSqlNumbers(step3, ',');
            string[] ListStep4 = splitSqlNumbers(step4, ',');
            string[] ListKDS1 = splitSqlNumbers(kds1, ',');
            string[] ListKDS2 = splitSqlNumbers(kds2, ',');
            string[] ListKDS3 = splitSqlNumbers(kds3, ',');
            string[] ListKDS4 = splitSqlNumbers(kds4, ',');
            string[] ListSummaryKDS = splitSqlNumbers(kdsSummary, ',');

            string[] ListPrinter1 = splitSqlNumbers(printer1, ',');
            string[] ListPrinter2 = splitSqlNumbers(printer2, ',');
            string[] ListPrinter3 = splitSqlNumbers(printer3, ',');
            string[] ListPrinter4 = splitSqlNumbers(printer4, ',');
            string[] ListSummaryPrinter = splitSqlNumbers(printerSummary, ',');

            listProduct = "";
            // Builds the (shop, product) pairs for a row-value IN. For example, "3_10" and "3_11"
            // give "(3,10),(3,11)". Deleting every posted row's settings first lets the inserts
            // fully replace them.
            for (int i = 0; i < ListRowID.Length; i++)
            {
                String[] strlist = splitSqlNumbers(ListRowID[i], '_');
                if (i != 0)
                {
                    listProduct += ",";
                }
                listProduct += "(" + strlist[0] + "," + strlist[1] + ")";
            }

            sql.Append("\r\n DELETE FROM kds_productsetting WHERE 1=1 AND (ProductLevelID,ProductID) IN(" + listProduct + ");");

            for (int i = 0; i < ListRowID.Length; i++)
            {
                count = 0;

                String[] strlist = splitSqlNumbers(ListRowID[i], '_');
                string[] rowStep = { ListStep1[i], ListStep2[i], ListStep3[i], ListStep4[i] };
                string[] rowKDS = { ListKDS1[i], ListKDS2[i], ListKDS3[i], ListKDS4[i] };

                // Compares every pair of the four slots in a row. A pair is flagged when its KDS
                // is not "0" and both step and KDS match, for example slots 1 and 3 both on Step 2
                // with KDS 5. Slots set to No KDS are never flagged. The flag is never reset, so
                // one such row blocks saving every row.
                for (int j = 0; j < rowKDS.Length; j++)
                {
                    for (int k = j + 1; k < rowKDS.Length; k++)
                    {
                        if ((rowKDS[j] != "0") && (rowStep[j] == rowStep[k]) && (rowKDS[j] == rowKDS[k]))
                        {
                            duplicate = true;
                        }
                    }
                }

                // Blank delay, warning or critical boxes are stored as 0.
                if (ListDelay[i] != "")
                {
                    delayMinutes = ListDelay[i];
                }
                else
                {
                    delayMinutes = "0";
                }

                if (ListWarning[i] != "")
                {
                    warningTime = ListWarning[i];
                }
                else
                {
                    warningTime = "0";
                }

                if (ListCritical[i] != "")
                {
                    criticalTime = ListCritical[i];
                }
                else
                {
                    criticalTime = "0";
                }

                // Each slot whose KDS is not "0" becomes one row. count numbers the inserted
                // slots: the first gets the row's delay and later ones get DelayMinute 0. Example
                // with delay 4, slot 1 No KDS, slot 2 KDS 5 and slot 3 KDS 6: slot 2 is stored
                // with 4 and slot 3 with 0. Warning and critical are copied to every inserted row,
                // and ProductID comes from the second part of the row id.
                if (ListKDS1[i] != "0")
                {
                    count++;
                    if (count == 1)
                    {
                        sql.Append("\r\n INSERT INTO kds_productsetting(ProductID,ProductLevelID,KDSStep,PrinterID,DelayMinute,WarningTime,CriticalTime,KDSID,KDSStepComment,UpdateDate,InsertDate) VALUES(" + strlist[1] + "," + strlist[0] + "," + ListStep1[i] + "," + ListPrinter1[i] + "," + delayMinutes + "," + warningTime + "," + criticalTime + "," + ListKDS1[i] + ",'',NOW(),NOW());");
                    }
                    else
                    {
                        sql.Append("\r\n INSERT INTO kds_productsetting(ProductID,ProductLevelID,KDSStep,PrinterID,DelayMinute,WarningTime,CriticalTime,KDSID,KDSStepComment,UpdateDate,InsertDate) VALUES(" + strlist[1] + "," + strlist[0] + "," + ListStep1[i] + "," + ListPrinter1[i] + ",0," + warningTime + "," + criticalTime + "," + ListKDS1[i] + ",'',NOW(),NOW());");
                    }
                }

                if (ListKDS2[i] != "0")
                {
                    count++;
                    if (count == 1)
                    {
                        sql.Append("\r\n INSERT INTO kds_productsetting(ProductID,ProductLevelID,KDSStep,PrinterID,DelayMinute,WarningTime,CriticalTime,KDSID,KDSStepComment,UpdateDate,InsertDate) VALUES(" + strlist[1] + "," + strlist[0] + "," + ListStep2[i] + "," + ListPrinter2[i] + "," + delayMinutes + "," + warningTime + "," + criticalTime + "," + ListKDS2[i] + ",'',NOW(),NOW());");
                    }
                    else
                    {
                        sql.Append("\r\n INSERT INTO kds_productsetting(ProductID,ProductLevelID,KDSStep,PrinterID,DelayMinute,WarningTime,CriticalTime,KDSID,KDSStepComment,UpdateDate,InsertDate) VALUES(" + strlist[1] + "," + strlist[0] + "," + ListStep2[i] + "," + ListPrinter2[i] + ",0," + warningTime + "," + criticalTime + "," + ListKDS2[i] + ",'',NOW(),NOW());");
                    }
                }
                if (ListKDS3[i] != "0")
                {
                    count++;
                    if (count == 1)
                    {
                        sql.Append("\r\n INSERT INTO kds_productsetting(ProductID,ProductLevelID,KDSStep,PrinterID,DelayMinute,WarningTime,CriticalTime,KDSID,KDSStepComment,UpdateDate,InsertDate) VALUES(" + strlist[1] + "," + strlist[0] + "," + ListStep3[i] + "," + ListPrinter3[i] + "," + delayMinutes + "," + warningTime + "," + criticalTime + "," + ListKDS3[i] + ",'',NOW(),NOW());");
                    }
                    else
                    {
                        sql.Append("\r\n INSERT INTO kds_productsetting(ProductID,ProductLevelID,KDSStep,PrinterID,DelayMinute,WarningTime,CriticalTime,KDSID,KDSStepComment,UpdateDate,InsertDate) VALUES(" + strlist[1] + "," + strlist[0] + "," + ListStep3[i] + "," + ListPrinter3[i] + ",0," + warningTime + "," + criticalTime + "," + ListKDS3[i] + ",'',NOW(),NOW());");
                    }
                }
                if (ListKDS4[i] != "0")
                {
                    count++;
                    if (count == 1)
                    {
                        sql.Append("\r\n INSERT INTO kds_productsetting(ProductID,ProductLevelID,KDSStep,PrinterID,DelayMinute,WarningTime,CriticalTime,KDSID,KDSStepComment,UpdateDate,InsertDate) VALUES(" + strlist[1] + "," + strlist[0] + "," + ListStep4[i] + "," + ListPrinter4[i] + "," + delayMinutes + "," + warningTime + "," + criticalTime + "," + ListKDS4[i] + ",'',NOW(),NOW());");
                    }
                    else
                    {
                        sql.Append("\r\n INSERT INTO kds_productsetting(ProductID,ProductLevelID,KDSStep,PrinterID,DelayMinute,WarningTime,CriticalTime,KDSID,KDSStepComment,UpdateDate,InsertDate) VALUES(" + strlist[1] + "," + strlist[0] + "," + ListStep4[i] + "," + ListPrinter4[i] + ",0," + warningTime + "," + criticalTime + "," + ListKDS4[i] + ",'',NOW(),NOW());");
                    }
                }

                // A summary row is written only when at least one step row was inserted. It gets
                // KDSStep 100 when a summary KDS is chosen and 99 when No KDS is chosen, which
                // stores KDSID 0. The grid reads both values back into its summary column, and
                // summary rows always have DelayMinute 0.
                if (count != 0)
                {
                    if (ListSummaryKDS[i] != "0")
                    {
                        sql.Append("\r\n INSERT INTO kds_productsetting(ProductID,ProductLevelID,KDSStep,PrinterID,DelayMinute,WarningTime,CriticalTime,KDSID,KDSStepComment,UpdateDate,InsertDate) VALUES(" + strlist[1] + "," + strlist[0] + ",100," + ListSummaryPrinter[i] + ",0," + warningTime + "," + criticalTime + "," + ListSummaryKDS[i] + ",'',NOW(),NOW());");
                    }
                    else
                    {
                        sql.Append("\r\n INSERT INTO kds_productsetting(ProductID,ProductLevelID,KDSStep,PrinterID,DelayMinute,WarningTime,CriticalTime,KDSID,KDSStepComment,UpdateDate,InsertDate) VALUES(" + strlist[1] + "," + strlist[0] + ",99," + ListSummaryPrinter[i] + ",0," + warningTime + "," + criticalTime + "," + ListSummaryKDS[i] + ",'',NOW(),NOW());");
                    }
                }
            }

            script = "";

            // With a duplicate nothing is executed. After a successful save the alert redirects to
            // page 1, which renders the grid again from the selections saved in Session.
            if (!duplicate)
            {
                if (sql.ToString() != "")
                {
                    db.sqlExecute(sql.ToString(), conn);
                    if (lang == 2)
                    {
                        script = string.Format("alert('{0}');window.location.href='settingKDSSpecial.aspx?page=1';", "แก้ไขข้อมูลสำเร็จ");
                    }
                    else
                    {
                        script = string.Format("alert('{0}');window.location.href='settingKDSSpecial.aspx?page=1';", "Update Success.");
                    }
                }
                else
                {
                    script = string.Format("alert('{0}');", "No SQL Command!!!.");
                }
            }
            else
            {
                script = string.Format("alert('{0}');", "Duplicate Step and KDS!!!.");
            }
            Page.ClientScript.RegisterClientScriptBlock(Page.GetType(), "Alert", script, true);
        }
        catch (Exception error)
        {
            // Missing fields, non-numeric entries rejected by splitSqlNumbers and errors raised by
            // sqlExecute all end here, shown with their stack trace.
            lbError.Text = error.Message + " : " + error.StackTrace;
        }
    }

    /// <summary>
    /// Splits value on separator and rewrites each non-empty piece by parsing it as a decimal with
    /// the invariant culture and formatting it again. NumberStyles.Float allows surrounding
    /// whitespace, a sign, a decimal point and an exponent, so " 5" becomes "5" and "1e2" becomes
    /// "100". Any non-numeric piece throws FormatException. Empty pieces stay "" so callers can
    /// apply their own default.
    /// </summary>
    private static string[] splitSqlNumbers(string value, char separator)
    {
        string[] list = value.Split(separator);
        for (int i = 0; i < list.Length; i++)
        {
            if (list[i] != "")
            {
                list[i] = decimal.Parse(list[i], NumberStyles.Float, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
            }
        }
        return list;
    }
    #endregion

    /// <summary>
    /// Builds the editable grid as HTML. It starts with a header row; then, for each shop, it adds
    /// a shop row and one row per product whose named inputs saveData later reads back. Rows are
    /// paged 150 at a time on a counter of shop and product combinations, and page links follow
    /// when there are more than 150 products.
    /// </summary>
    protected StringBuilder genKDSProductSettingTable(DataTable rsShop, DataTable rsKDS, DataTable rsPrinter, DataTable rsProduct, DataTable rs, int lang, int page, string shopName)
    {
        StringBuilder result = new StringBuilder();
        string msg = "No data.";
        string filter = "";
        string optionStep = "";
        string optionKDS = "";
        string optionPrinter = "";
        string selected = "";
        string delayTime = "";
        string warningTime = "";
        string criticalTime = "";
        string bgColor = "";
        int pageSize = 150;
        int totalPage = 0;
        int firstPage = 0;
        int lastPage = 0;
        // The page window covers counter values from start up to, but not including, end: page 1
        // covers 0–149 and page 2 covers 150–299.
        int start = (page * pageSize) - pageSize;
        int end = (page * pageSize);
        int countRow = 0;
        DataRow[] dataRow = null;

        property.getProperty(db, conn);

        // Rounds up: 320 products give 320 / 150 = 2, plus 1 for the remainder, so 3 pages.
        totalPage = rsProduct.Rows.Count / pageSize;

        if (rsProduct.Rows.Count % pageSize != 0)
        {
            totalPage++;
        }

        if (lang == 2)
        {
            msg = "ไม่มีข้อมูล";
        }

        // Ready-made option lists for cells with no stored setting, with nothing preselected. The
        // browser then posts the first option of each list: Step 1, No KDS (value 0), or the first
        // printer.
        for (int i = 1; i <= 4; i++)
        {
            optionStep += "<option value='" + i + "'>Step " + i + "</option>";
        }

        optionKDS += "<option value='0'>No KDS</option>";
        for (int i = 0; i < rsKDS.Rows.Count; i++)
        {
            optionKDS += "<option value='" + rsKDS.Rows[i]["KDSID"].ToString() + "'>" + rsKDS.Rows[i]["ComputerName"].ToString() + "</option>";
        }

        for (int i = 0; i < rsPrinter.Rows.Count; i++)
        {
            optionPrinter += "<option value='" + rsPrinter.Rows[i]["PrinterID"].ToString() + "'>" + rsPrinter.Rows[i]["PrinterName"].ToString() + "</option>";
        }

        result.Append("<table>");
        if (lang == 2)
        {
            result.Append("<tr class='smallTdHeader' style='min-width: 800px; color: White; background-color: " + columnHeaderColor + ";font-weight: bold; height: 40px;'>");
            result.Append("<th align='center' style='min-width: 60px;'>#</th>");
            result.Append("<th align='center' style='min-width: 120px;'>รหัส</th>");
            result.Append("<th align='center' style='min-width: 180px;'>ชื่อสินค้า</th>");
            result.Append("<th align='center' style='min-width: 60px;'>Delay Time(Min.)</th>");
            result.Append("<th align='center' style='min-width: 60px;'>Warning Time(Min.)</th>");
            result.Append("<th align='center' style='min-width: 60px;'>Critical Time(Min.)</th>");
            result.Append("<th align='center' style='min-width: 120px;'>Step 1</th>");
            result.Append("<th align='center' style='min-width: 120px;'>Step 2</th>");
            result.Append("<th align='center' style='min-width: 120px;'>Step 3</th>");
            result.Append("<th align='center' style='min-width: 120px;'>Step 4</th>");
            result.Append("<th align='center' style='min-width: 120px;'>Summary</th>");
            result.Append("</tr>");
        }
        else
        {
            result.Append("<tr class='smallTdHeader' style='min-width: 800px; color: White; background-color: " + columnHeaderColor + ";font-weight: bold; height: 40px;'>");
            result.Append("<th align='center' style='min-width: 60px;'>#</th>");
            result.Append("<th align='center' style='min-width: 120px;'>Code</th>");
            result.Append("<th align='center' style='min-width: 180px;'>Product Name</th>");
            result.Append("<th align='center' style='min-width: 60px;'>Delay Time(Min.)</th>");
            result.Append("<th align='center' style='min-width: 60px;'>Warning Time(Min.)</th>");
            result.Append("<th align='center' style='min-width: 60px;'>Critical Time(Min.)</th>");
            result.Append("<th align='center' style='min-width: 120px;'>Step 1</th>");
            result.Append("<th align='center' style='min-width: 120px;'>Step 2</th>");
            result.Append("<th align='center' style='min-width: 120px;'>Step 3</th>");
            result.Append("<th align='center' style='min-width: 120px;'>Step 4</th>");
            result.Append("<th align='center' style='min-width: 120px;'>Summary</th>");
            result.Append("</tr>");
        }

        // With no products the table gets a single no-data row spanning all eleven columns and no
        // pager.
        if (rsProduct.Rows.Count == 0)
        {
            result.Append("<tr style='min-width:980px;height: 23px;'>");
            result.Append("<td colspan='11' align='center'>" + msg + "</td>");
            result.Append("</tr>");
        }
        else
        {
            // countRow counts every shop and product combination across all shops, rendered or
            // not. Only combinations inside the page window are output. A shop's heading row
            // appears when its first combination falls inside the window.
            for (int i = 0; i < rsShop.Rows.Count; i++)
            {
                if (countRow >= start && countRow < end)
                {
                    result.Append("<tr style='min-width:980px;height: 23px; color: White; background-color: #507093;'>");
                    result.Append("<td colspan='11' align='left'>Shop : " + rsShop.Rows[i]["ProductLevelCode"].ToString() + " " + rsShop.Rows[i]["ProductLevelName"].ToString() + "</td>");
                    result.Append("</tr>");
                }

                for (int j = 0; j < rsProduct.Rows.Count; j++)
                {
                    // Even positions (the first, third and so on) get a light blue background; the
                    // numbering column shows j + 1 and restarts for each shop.
                    if (j % 2 != 0)
                    {
                        bgColor = "";
                    }
                    else
                    {
                        bgColor = "style='background-color:#ADD8E6;'";
                    }

                    if (countRow >= start && countRow < end)
                    {
                        // DataTable.Select finds this shop and product's stored settings. The
                        // three times come from the first match; with no match the boxes are left
                        // blank, which saveData stores as 0.
                        filter = "ProductLevelID = " + rsShop.Rows[i]["ProductLevelID"].ToString();
                        filter += " AND ProductID = " + rsProduct.Rows[j]["ProductID"].ToString();
                        dataRow = rs.Select(filter);

                        if (dataRow.GetUpperBound(0) >= 0)
                        {
                            delayTime = Convert.ToDecimal(dataRow[0]["DelayMinute"]).ToString();
                            warningTime = Convert.ToDecimal(dataRow[0]["WarningTime"]).ToString();
                            criticalTime = Convert.ToDecimal(dataRow[0]["CriticalTime"]).ToString();
                        }
                        else
                        {
                            delayTime = "";
                            warningTime = "";
                            criticalTime = "";
                        }

                        result.Append("<tr " + bgColor + ">");
                        result.Append("<td align='center' valign='top'>" + (j + 1) + "</td>");
                        result.Append("<td align='left' valign='top'>" + rsProduct.Rows[j]["ProductCode"].ToString() + "</td>");
                        result.Append("<td align='left' valign='top'>" + rsProduct.Rows[j]["ProductName"].ToString() + "</td>");
                        // The hidden hdRowID carries the "shop_product" key, for example "3_10",
                        // back to saveData. It shares the delay cell, so each row posts exactly
                        // one row id.
                        result.Append("<td align='center' valign='top'><input type='text' id='txtDelay' name='txtDelay' style='width:60px;' value='" + delayTime + "' /><input type='hidden' id='hdRowID' name='hdRowID' value='" + rsShop.Rows[i]["ProductLevelID"].ToString() + "_" + rsProduct.Rows[j]["ProductID"].ToString() + "' /></td>");
                        result.Append("<td align='center' valign='top'><input type='text' id='txtWarning' name='txtWarning' style='width:60px;' value='" + warningTime + "' /></td>");
                        result.Append("<td align='center' valign='top'><input type='text' id='txtCritical' name='txtCritical' style='width:60px;' value='" + criticalTime + "' /></td>");

                        // Stored rows that are not summaries (KDSStep other than 99 or 100) fill
                        // the step cells in the order Select returns them. Each cell's inputs are
                        // named by position (step_1, kds_1, printer_1 and so on) and have the
                        // stored step, KDS and printer preselected.
                        if (dataRow.GetUpperBound(0) >= 0)
                        {
                            filter = "ProductLevelID = " + rsShop.Rows[i]["ProductLevelID"].ToString();
                            filter += " AND ProductID = " + rsProduct.Rows[j]["ProductID"].ToString();
                            filter += " AND KDSStep <> 99";
                            filter += " AND KDSStep <> 100";
                            dataRow = rs.Select(filter);

                            if (dataRow.GetUpperBound(0) >= 0)
                            {
                                for (int k = 0; k < dataRow.Length; k++)
                                {
                                    result.Append("<td align='left' valign='top'>");
                                    result.Append("<select name='step_" + (k + 1) + "' style='width:120px;'>");
                                    for (int l = 1; l <= 4; l++)
                                    {
                                        selected = "";
                                        if (dataRow[k]["KDSStep"].ToString() == l.ToString())
                                        {
                                            selected = "selected";
                                        }
                                        result.Append("<option value='" + l + "' " + selected + ">Step " + l + "</option>");
                                    }
                                    result.Append("</select><br />");

                                    result.Append("<select name='kds_" + (k + 1) + "' style='width:120px;'>");
                                    result.Append("<option value='0'>No KDS</option>");
                                    for (int l = 0; l < rsKDS.Rows.Count; l++)
                                    {
                                        selected = "";
                                        if (dataRow[k]["KDSID"].ToString() == rsKDS.Rows[l]["KDSID"].ToString())
                                        {
                                            selected = "selected";
                                        }
                                        result.Append("<option value='" + rsKDS.Rows[l]["KDSID"].ToString() + "' " + selected + ">" + rsKDS.Rows[l]["ComputerName"].ToString() + "</option>");
                                    }
                                    result.Append("</select><br />");

                                    result.Append("<select name='printer_" + (k + 1) + "' style='width:120px;'>");
                                    for (int l = 0; l < rsPrinter.Rows.Count; l++)
                                    {
                                        selected = "";
                                        if (dataRow[k]["PrinterID"].ToString() == rsPrinter.Rows[l]["PrinterID"].ToString())
                                        {
                                            selected = "selected";
                                        }
                                        result.Append("<option value='" + rsPrinter.Rows[l]["PrinterID"].ToString() + "' " + selected + ">" + rsPrinter.Rows[l]["PrinterName"].ToString() + "</option>");
                                    }
                                    result.Append("</select><br />");
                                    result.Append("</td>");
                                }
                            }

                            // Remaining cells up to four get the default lists; for example, two
                            // stored steps give cells 3 and 4 with defaults.
                            if (dataRow.Length != 4)
                            {
                                for (int k = dataRow.Length + 1; k <= 4; k++)
                                {
                                    result.Append("<td align='left' valign='top'>");
                                    result.Append("<select name='step_" + k + "' style='width:120px;'>" + optionStep + "</select><br />");
                                    result.Append("<select name='kds_" + k + "' style='width:120px;'>" + optionKDS + "</select><br />");
                                    result.Append("<select name='printer_" + k + "' style='width:120px;'>" + optionPrinter + "</select><br />");
                                    result.Append("</td>");
                                }
                            }

                            // The summary cell comes from a KDSStep 99 or 100 row. A 99 row stores
                            // KDSID 0, which matches no listed KDS unless one has that id, so No
                            // KDS stays shown as the first option.
                            filter = "ProductLevelID = " + rsShop.Rows[i]["ProductLevelID"].ToString();
                            filter += " AND ProductID = " + rsProduct.Rows[j]["ProductID"].ToString();
                            filter += " AND (KDSStep = 99";
                            filter += " OR KDSStep = 100)";
                            dataRow = rs.Select(filter);

                            if (dataRow.GetUpperBound(0) >= 0)
                            {
                                for (int k = 0; k < dataRow.Length; k++)
                                {
                                    result.Append("<td align='left' valign='top'>");
                                    result.Append("<select name='kds_summary' style='width:120px;'>");
                                    result.Append("<option value='0'>No KDS</option>");
                                    for (int l = 0; l < rsKDS.Rows.Count; l++)
                                    {
                                        selected = "";
                                        if (dataRow[k]["KDSID"].ToString() == rsKDS.Rows[l]["KDSID"].ToString())
                                        {
                                            selected = "selected";
                                        }
                                        result.Append("<option value='" + rsKDS.Rows[l]["KDSID"].ToString() + "' " + selected + ">" + rsKDS.Rows[l]["ComputerName"].ToString() + "</option>");
                                    }
                                    result.Append("</select><br />");

                                    result.Append("<select name='printer_summary' style='width:120px;'>");
                                    for (int l = 0; l < rsPrinter.Rows.Count; l++)
                                    {
                                        selected = "";
                                        if (dataRow[k]["PrinterID"].ToString() == rsPrinter.Rows[l]["PrinterID"].ToString())
                                        {
                                            selected = "selected";
                                        }
                                        result.Append("<option value='" + rsPrinter.Rows[l]["PrinterID"].ToString() + "' " + selected + ">" + rsPrinter.Rows[l]["PrinterName"].ToString() + "</option>");
                                    }
                                    result.Append("</select><br />");
                                    result.Append("</td>");
                                }
                            }
                            else
                            {
                                result.Append("<td align='left' valign='top'>");
                                result.Append("<select name='kds_summary' style='width:120px;'>" + optionKDS + "</select><br />");
                                result.Append("<select name='printer_summary' style='width:120px;'>" + optionPrinter + "</select><br />");
                                result.Append("</td>");
                            }
                        }
                        else
                        {
                            // A product with no stored settings gets four default step cells and a
                            // default summary cell.
                            if (countRow >= start && countRow < end)
                            {
                                for (int k = 1; k <= 4; k++)
                                {
                                    result.Append("<td align='left' valign='top'>");
                                    result.Append("<select name='step_" + k + "' style='width:120px;'>" + optionStep + "</select><br />");
                                    result.Append("<select name='kds_" + k + "' style='width:120px;'>" + optionKDS + "</select><br />");
                                    result.Append("<select name='printer_" + k + "' style='width:120px;'>" + optionPrinter + "</select><br />");
                                    result.Append("</td>");
                                }
                                result.Append("<td align='left' valign='top'>");
                                result.Append("<select name='kds_summary' style='width:120px;'>" + optionKDS + "</select><br />");
                                result.Append("<select name='printer_summary' style='width:120px;'>" + optionPrinter + "</select><br />");
                                result.Append("</td>");
                            }
                        }
                        result.Append("</tr>");
                    }
                    // The counter advances for every combination so that later pages skip the
                    // combinations shown on earlier ones.
                    countRow++;
                }
            }

            // Page links are shown in windows of five. Page 7 gives 7 % 5 = 2, so the window is 5
            // * 1 + 1 = 6 to 10. Page 5 divides evenly, so the window is 5 - 5 + 1 = 1 to 5, and
            // page 10 likewise gives 6 to 10.
            if (rsProduct.Rows.Count > pageSize)
            {
                if (((page % 5) != 0))
                {
                    firstPage = ((5 * (page / 5)) + 1);
                    lastPage = ((5 * (page / 5)) + 5);
                }
                else
                {
                    firstPage = (page - 5 + 1);
                    lastPage = page;
                }

                result.Append("<tr><td align='right' colspan='11'>");
                for (int i = 1; i <= totalPage; i++)
                {
                    // Outside the first window, links to page 1 and to the page before the window
                    // come just before its first number; for the window 6–10 that earlier page is
                    // 5.
                    if ((i > 5) && (i == firstPage))
                    {
                        result.Append("<a href='settingKDSSpecial.aspx?page=" + 1 + "' onClick='submitForm();'>first </a>");
                        result.Append("<a href='settingKDSSpecial.aspx?page=" + (firstPage - 1) + "' onClick='submitForm();'>... </a>");
                    }

                    if ((i >= firstPage) && (i <= lastPage))
                    {
                        // The current page is written as plain text and every other page in the
                        // window as a link.
                        if ((i != page))
                        {
                            result.Append("<a href='settingKDSSpecial.aspx?page=" + i + "' onClick='submitForm();'>" + i + "</a>");
                        }
                        else
                        {
                            result.Append(i);
                        }
                    }

                    // After the window's last page, links to the next window and to the final page
                    // appear unless that last page is the final one. If totalPage is below
                    // lastPage, i never reaches lastPage and these links are left out; for
                    // example, totalPage 12 on page 3 ends with links to 6 and 12.
                    if ((i == lastPage) && (i != totalPage))
                    {
                        result.Append("<a href='settingKDSSpecial.aspx?page=" + (lastPage + 1) + "' onClick='submitForm();'> ...</a>");
                        result.Append("<a href='settingKDSSpecial.aspx?page=" + totalPage + "' onClick='submitForm();'> last</a>");
                    }

                    if ((i != totalPage))
                    {
                        result.Append(" ");
                    }
                }
                result.Append("</td></tr>");
            }
        }
        result.Append("</table>");

        return result;
    }
}
