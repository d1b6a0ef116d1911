/*
 * Runs xUnit tests against the KDS special setting page over HTTP. A static constructor first
 * replaces the rows of the page's tables with fixed shops, groups, depts, products, printers and
 * computers. Each test then drives a Browser through GETs and postbacks and checks the rendered
 * lists, report rows, alerts and error text, along with kds_productsetting rows read straight from
 * the database. Report clears saved settings and builds a two-product report, Save turns that
 * report's rows into the comma-separated save fields, and Settings flattens the saved table so
 * tests can compare whole rows.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using MySql.Data.MySqlClient;
using Xunit;

// Drives the page that ./start serves, on data that it writes into the page's database first.
public class PageTests
{
    /// <summary>
    /// Takes the connection string from the first add element anywhere in Web.config, loaded from
    /// the working directory, so the tests hit the same database as the page.
    /// </summary>
    private static readonly string connectionString = XDocument.Load("Web.config").Descendants("add").First().Attribute("connectionString").Value;

    static PageTests()
    {
        // Shop 3 belongs only to role 1 and shop 4 is deleted, so a shop list of -1, 1, 2 checks
        // both filters. Group 12, dept 111, product 1002, printer 3 and computer 4 are deleted
        // rows that must never appear. Printer rows with an id of 0 or less survive the delete.
        string sql = "DELETE FROM productlevel; DELETE FROM staffroleproductlevel; DELETE FROM productgroup; DELETE FROM productdept;"
            + " DELETE FROM products; DELETE FROM printers WHERE PrinterID > 0; DELETE FROM computername; DELETE FROM kds_productsetting;"
            + " INSERT INTO productlevel VALUES(1,'S1','ร้านทดสอบ',0),(2,'S2','Second Shop',0),(3,'S3','Other Role Shop',0),(4,'S4','Deleted Shop',1);"
            + " INSERT INTO staffroleproductlevel VALUES(0,1),(0,2),(0,4),(1,3);"
            + " INSERT INTO productgroup VALUES(10,1,'Food',0),(11,1,'Drink',0),(12,1,'Old Group',1),(20,2,'Bulk',0);"
            + " INSERT INTO productdept VALUES(100,10,'Rice',0),(101,10,'Noodle',0),(110,11,'Tea',0),(111,11,'Old Dept',1),(200,20,'Many',0);"
            + " INSERT INTO products VALUES(1000,100,'R01','ข้าวผัด',0),(1001,100,'R02','Fried rice',0),(1002,100,'R03','Old rice',1),(1010,101,'N01','Noodle',0),(1100,110,'T01','Green tea',0);"
            + " INSERT INTO printers VALUES(1,'Kitchen',0),(2,'Bar',0),(3,'Old Printer',1);"
            + " INSERT INTO computername VALUES(1,'KDS Hot',3,5,0),(2,'KDS Cold',3,6,0),(3,'Cashier',1,7,0),(4,'Old KDS',3,8,1);";
        // Adds products 2000 to 2159 under dept 200 of shop 2, which is more than one 150-row
        // report page. With the four live shop 1 products, this gives the 164 products an
        // unfiltered list shows.
        for (int i = 0; i < 160; i++)
        {
            sql += " INSERT INTO products VALUES(" + (2000 + i) + ",200,'B" + i + "','Bulk " + i + "',0);";
        }
        Execute(sql);
    }

    /// <summary>
    /// Fill opens and closes the connection itself, and for a batch of DELETE and INSERT statements
    /// it just runs them and returns an empty table.
    /// </summary>
    private static DataTable Execute(string sql)
    {
        using (MySqlConnection conn = new MySqlConnection(connectionString))
        {
            DataTable dt = new DataTable();
            new MySqlDataAdapter(sql, conn).Fill(dt);
            return dt;
        }
    }

    private static string[] Settings()
    {
        // Rows are ordered by product and then step, and each becomes one space-joined string;
        // decimal columns print with two places, so a delay of 5 reads 5.00.
        return Execute("SELECT * FROM kds_productsetting ORDER BY ProductID, KDSStep").Rows.Cast<DataRow>()
            .Select(r => string.Join(" ", r["ProductLevelID"], r["ProductID"], r["KDSStep"], r["KDSID"], r["PrinterID"], r["DelayMinute"], r["WarningTime"], r["CriticalTime"])).ToArray();
    }

    /// <summary>
    /// Takes alternating names and values, so Fields("a", "1", "b", "2") gives a=1 and b=2. A
    /// repeated name keeps its last value, and an odd count throws on the missing value.
    /// </summary>
    private static Dictionary<string, string> Fields(params string[] pairs)
    {
        Dictionary<string, string> fields = new Dictionary<string, string>();
        for (int i = 0; i < pairs.Length; i += 2)
        {
            fields[pairs[i]] = pairs[i + 1];
        }
        return fields;
    }

    // The report of a shop's products 1000 and 1001, with no KDS setting saved.
    private static Browser Report(string shop = "1")
    {
        // Clears saved settings so the report starts unsaved. The first post sets __EVENTTARGET to
        // act like the shop list's auto postback, which loads that shop's products. The second
        // post checks items 0 and 1, products 1000 and 1001, and presses btnReport.
        Execute("DELETE FROM kds_productsetting");
        return new Browser().Get().Post(Fields("__EVENTTARGET", "ddListShop", "ddListShop", shop))
            .Post(Fields("ddListShop", shop, "chkListProduct$0", "1000", "chkListProduct$1", "1001", "btnReport", "x"));
    }

    private static Dictionary<string, string> Save(Browser browser, string delay, string[] steps, string[] kds)
    {
        // Each field holds one comma-separated value per report row, in hdRowID order. For rows
        // 1_1000 and 1_1001, txtDelay "5," gives the first row 5 and the second an empty delay.
        Dictionary<string, string> fields = Fields("ddListShop", "1", "btnSave1", "Save", "hdRowID", string.Join(",", browser.Rows()),
            "txtDelay", delay + ",", "txtWarning", "10,3", "txtCritical", "15,", "kds_summary", "6,0", "printer_summary", "1,-1");
        // Row 1 gets the given steps and KDS ids and printer k. Row 2 always gets step 1 and
        // printer -1, with KDS 5 on step 1 and KDS 0 on the other three.
        for (int k = 1; k <= 4; k++)
        {
            fields["step_" + k] = steps[k - 1] + ",1";
            fields["kds_" + k] = kds[k - 1] + "," + (k == 1 ? "5" : "0");
            fields["printer_" + k] = k + ",-1";
        }
        return fields;
    }

    [Fact]
    public void OpeningListsTheRolesShopsAndAllGroupsDeptsAndProducts()
    {
        Browser browser = new Browser().Get();

        Assert.Equal(new[] { "-1", "1", "2" }, browser.Selects("ddListShop")[0]);
        Assert.Equal(new[] { "10", "11", "20" }, browser.Items("chkListGroup"));
        Assert.Equal(new[] { "100", "101", "110", "200" }, browser.Items("chkListCategory"));
        // 164 counts the four live shop 1 products (1000, 1001, 1010, 1100) plus the 160 bulk
        // products.
        Assert.Equal(164, browser.Items("chkListProduct").Length);
        Assert.DoesNotContain("1002", browser.Items("chkListProduct"));
    }

    [Fact]
    public void ChangingTheShopListsItsGroupsDeptsAndProducts()
    {
        Browser browser = new Browser().Get().Post(Fields("__EVENTTARGET", "ddListShop", "ddListShop", "2"));

        Assert.Equal(new[] { "20" }, browser.Items("chkListGroup"));
        Assert.Equal(new[] { "200" }, browser.Items("chkListCategory"));
        Assert.Equal(160, browser.Items("chkListProduct").Length);
    }

    [Fact]
    public void CheckingGroupsListsTheirDeptsAndProducts()
    {
        // A check box list posts each checked item as the list name, a dollar sign and its index.
        // Index 1 here is group 11, whose only live dept is 110.
        Browser browser = new Browser().Get().Post(Fields("__EVENTTARGET", "chkListGroup$1", "ddListShop", "-1", "chkListGroup$1", "11"));

        Assert.Equal(new[] { "10", "+11", "20" }, browser.Items("chkListGroup"));
        Assert.Equal(new[] { "110" }, browser.Items("chkListCategory"));
        Assert.Equal(new[] { "1100" }, browser.Items("chkListProduct"));
    }

    [Fact]
    public void CheckingDeptsListsTheirProducts()
    {
        Browser browser = new Browser().Get().Post(Fields("__EVENTTARGET", "chkListCategory$0", "ddListShop", "-1", "chkListCategory$0", "100"));

        Assert.Equal(new[] { "+100", "101", "110", "200" }, browser.Items("chkListCategory"));
        Assert.Equal(new[] { "1000", "1001" }, browser.Items("chkListProduct"));
    }

    // The lists after a link checks or clears all of one list and posts back, from the opened page or after one check.
    [Theory]
    [InlineData("chkListGroup$1", "11", "ListAllProductDept", "chkListGroup", 4, 164)]
    [InlineData("", "", "ClearAllProductDept", "", 0, 0)]
    [InlineData("chkListCategory$0", "100", "ListAllProduct", "chkListCategory", 4, 164)]
    [InlineData("", "", "ClearAllProduct", "", 4, 0)]
    public void SelectAllAndClearAllRelistTheLists(string checkField, string checkValue, string eventTarget, string checkedList, int depts, int products)
    {
        Browser browser = new Browser().Get();
        // In the list-all cases, one item is checked first, so the link's postback starts from a
        // page that already has a checked item.
        if (checkField != "")
        {
            browser.Post(Fields("__EVENTTARGET", checkField, "ddListShop", "-1", checkField, checkValue));
        }
        Dictionary<string, string> fields = Fields("__EVENTTARGET", eventTarget, "ddListShop", "-1");
        string[] items = checkedList == "" ? new string[0] : browser.Items(checkedList);
        for (int i = 0; i < items.Length; i++)
        {
            // Posts every item of the list as checked, stripping the "+" that Browser.Items adds,
            // as the browser would submit after a select-all.
            fields[checkedList + "$" + i] = items[i].TrimStart('+');
        }
        browser.Post(fields);

        Assert.Equal(depts, browser.Items("chkListCategory").Length);
        Assert.Equal(products, browser.Items("chkListProduct").Length);
        // In the clear cases, no group may be checked; otherwise every item of the list that was
        // posted must come back checked.
        Assert.All(browser.Items(checkedList == "" ? "chkListGroup" : checkedList), item => Assert.Equal(checkedList != "", item.StartsWith("+")));
    }

    // All Shop reports the products under each shop.
    [Theory]
    [InlineData("1", "1_1000,1_1001")]
    [InlineData("-1", "1_1000,1_1001,2_1000,2_1001,3_1000,3_1001")]
    public void ReportShowsTheChosenProductsWithKDSAndPrinters(string shop, string rows)
    {
        Browser browser = Report(shop);

        // Row ids are shop and product joined by an underscore, and All Shop gives one row for
        // each product in each of shops 1 to 3.
        Assert.Equal(rows.Split(','), browser.Rows());
        Assert.Contains("Shop : S1 ร้านทดสอบ", browser.Html);
        Assert.Equal(new[] { "0", "5", "6" }, browser.Selects("kds_1")[0]);
        // The second row's summary printer list holds -1 and the two live printers, without
        // deleted printer 3.
        Assert.Equal(new[] { "-1", "1", "2" }, browser.Selects("printer_summary")[1]);
        Assert.Contains("name=\"btnSave1\"", browser.Html);
        // A bare GET of page 1 shows the same rows, so the report outlives the postback through
        // the cookie the Browser keeps.
        Assert.Equal(rows.Split(','), browser.Get("?page=1").Rows());
    }

    [Fact]
    public void ReportWithNoProductChosenAlerts()
    {
        Browser browser = new Browser().Get().Post(Fields("ddListShop", "-1", "btnReport", "x"));

        Assert.Equal("alert('ไม่มีการเลือกข้อมูลสินค้า');", browser.Alert());
        Assert.Empty(browser.Rows());
    }

    [Fact]
    public void MoreThan150ProductsArePaged()
    {
        Browser browser = new Browser().Get().Post(Fields("__EVENTTARGET", "ddListShop", "ddListShop", "2"));
        // Checking dept 200 alone picks all 160 bulk products without posting any product check
        // box.
        browser.Post(Fields("ddListShop", "2", "chkListCategory$0", "200", "btnReport", "x"));

        Assert.Equal(150, browser.Rows().Length);
        Assert.Contains("1 <a href='settingKDSSpecial.aspx?page=2' onClick='submitForm();'>2</a>", browser.Html);

        browser.Get("?page=2");

        // Page 2 holds the last ten products, 2150 to 2159, and dept 200 is still checked.
        Assert.Equal(Enumerable.Range(2150, 10).Select(id => "2_" + id), browser.Rows());
        Assert.Equal(new[] { "100", "101", "110", "+200" }, browser.Items("chkListCategory"));
        Assert.Contains("<a href='settingKDSSpecial.aspx?page=1' onClick='submitForm();'>1</a> 2", browser.Html);
    }

    [Fact]
    public void SavingANonNumericTimeShowsTheErrorAndWritesNothing()
    {
        Browser browser = Report();
        browser.Post(Save(browser, "abc", new[] { "1", "2", "1", "1" }, new[] { "5", "6", "0", "0" }));

        // The delay "abc" is not a number, so the page shows the number-format error text and no
        // setting row is written.
        Assert.StartsWith("Input string was not in a correct format.", browser.Error());
        Assert.Empty(Settings());
    }

    [Fact]
    public void SavingWritesEachStepWithAKDSAndTheSummaryAndTheReportShowsThem()
    {
        Browser browser = Report();
        browser.Post(Save(browser, "5", new[] { "1", "2", "1", "1" }, new[] { "5", "6", "0", "0" }));

        Assert.Equal("alert('แก้ไขข้อมูลสำเร็จ');window.location.href='settingKDSSpecial.aspx?page=1'", browser.Alert());
        // Steps 3 and 4 have KDS 0 and write no rows. The summary is written as step 100 when its
        // KDS is 6 and as step 99 when it is 0. Delay 5 lands only on step 1, and the empty delay
        // and critical time become 0.00.
        Assert.Equal(new[] { "1 1000 1 5 1 5.00 10.00 15.00", "1 1000 2 6 2 0.00 10.00 15.00", "1 1000 100 6 1 0.00 10.00 15.00",
            "1 1001 1 5 -1 0.00 3.00 0.00", "1 1001 99 0 -1 0.00 3.00 0.00" }, Settings());

        browser.Get("?page=1");

        Assert.Equal(new[] { "1_1000", "1_1001" }, browser.Rows());
        Assert.Contains("name='txtDelay' style='width:60px;' value='5.00'", browser.Html);
        // After saving, the page re-renders the saved step, KDS and printer as the selected
        // options, while the second row's summary KDS of 0 leaves no option selected.
        Assert.Equal(new[] { "1", "+2", "3", "4" }, browser.Selects("step_2")[0]);
        Assert.Equal(new[] { "0", "5", "+6" }, browser.Selects("kds_2")[0]);
        Assert.Equal(new[] { "-1", "1", "+2" }, browser.Selects("printer_2")[0]);
        Assert.Equal(new[] { "0", "5", "+6" }, browser.Selects("kds_summary")[0]);
        Assert.Equal(new[] { "0", "5", "6" }, browser.Selects("kds_summary")[1]);
    }

    // Two of a product's steps with a KDS may not share both their Step and their KDS.
    [Theory]
    [InlineData("1", "5", false)]
    [InlineData("1", "6", true)]
    [InlineData("2", "5", true)]
    public void SavingRefusesARepeatedStepAndKDS(string step2, string kds2, bool saved)
    {
        Browser browser = Report();
        browser.Post(Save(browser, "5", new[] { "1", step2, "1", "1" }, new[] { "5", kds2, "0", "0" }));

        // In the first case, row 1000 has step 1 with KDS 5 twice, so the save is refused. In the
        // others, the step or KDS differs, and the same five rows as a normal save are written.
        Assert.Equal(saved ? "alert('แก้ไขข้อมูลสำเร็จ');window.location.href='settingKDSSpecial.aspx?page=1'" : "alert('Duplicate Step and KDS!!!.');", browser.Alert());
        Assert.Equal(saved ? 5 : 0, Settings().Length);
    }

    // Saving All Shop again replaces the rows of each shop it shows.
    [Fact]
    public void SavingAllShopAgainReplacesEachShopsRows()
    {
        Browser browser = Report("-1");
        for (int save = 0; save < 2; save++)
        {
            string[] rows = browser.Get("?page=1").Rows();
            // Each field gets "1" for every row, while kds_2 to kds_4 get "0", so each of the six
            // rows writes only step 1 and its summary step.
            string ones = string.Join(",", rows.Select(row => "1"));
            string zeros = ones.Replace("1", "0");
            Dictionary<string, string> fields = Fields("ddListShop", "-1", "btnSave1", "Save", "hdRowID", string.Join(",", rows), "kds_2", zeros, "kds_3", zeros, "kds_4", zeros);
            foreach (string name in "txtDelay txtWarning txtCritical step_1 step_2 step_3 step_4 kds_1 kds_summary printer_1 printer_2 printer_3 printer_4 printer_summary".Split(' '))
            {
                fields[name] = ones;
            }
            browser.Post(fields);
        }

        // Six rows with two settings each give 12, and the second save leaves that count unchanged
        // rather than doubling it.
        Assert.Equal(12, Settings().Length);
    }
}
