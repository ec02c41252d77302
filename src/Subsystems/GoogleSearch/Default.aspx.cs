/*
 * Serves a search page over documents and their attached files. The query text and drop-down
 * choices go to Index.Search, and each returned QueryCloud is turned into an HTML fragment placed
 * in a cell of TableList. A search runs from the button handler, from the pager handler, or from
 * Render on a postback where neither handler ran; _Showed records whether a handler already ran in
 * the current request. Before each search, the current user's security values are looked up
 * through a chain of SQL queries on OgUser, OgUserDocRole and SecurityClass and passed to the
 * index. In File mode, each parent document's block is written once, before the first of its
 * files.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Text;
using Eltemex.Web;
using Eltemex.Data;
using DataList = Eltemex.Data.DataList;
using Hubble.drariTro.Eltemex.QueryCloudCode;
using Eaglet.Workroom.drariTro.Eltemex.AspDotNetPager;

namespace drariTro.GoogleSearch
{
    public partial class Default : PageBase
    {
        /// <summary>
        /// Set to true by both event handlers. ASP.NET raises postback events before Render, so
        /// Render can tell whether a search already ran in this request; each request gets a new
        /// page instance, so it starts at false.
        /// </summary>
        bool _Showed = false;
        /// <summary>
        /// A single access object, built from the System/DocSystemCntString setting, that every SQL
        /// query on this page goes through.
        /// </summary>
        DbAccess dbAccess = new DbAccess(Eltemex.Common.Config.Get("System", "DocSystemCntString"));

        protected void Page_Load(object sender, EventArgs e)
        {
            // The pager shows only when the search box holds text, so an empty query shows no
            // paging controls.
            AspNetPager.Visible = TextBoxSearch.Text != "";
            ResponseDs = new DataStore();
            // The scope list is filled only while it has no selected value, for example when it
            // has no items yet; once filled, its items carry over to later postbacks and are not
            // rebuilt.
            if (string.IsNullOrEmpty(this.DropDownListScope.SelectedValue))
            {
                initDocTypeList();
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // Covers postbacks raised by something other than the search button or pager, such as
            // a drop-down change, so the table still reflects the current choices; this path runs
            // even when the search box is empty.
            if (!_Showed && IsPostBack)
            {
                // A search started from Render always restarts at the first page.
                AspNetPager.CurPage = 1;
                ShowTable(TextBoxSearch.Text);
            }
            base.Render(writer);
        }

        /// <summary>
        /// Builds the header block for a parent document: a checkbox carrying RelateID, a title
        /// link built from Style, the RelateCode line, and six related-page links that all share
        /// the same DocTypeId, NodeTypeID, RelateID, NodeTypeType and ParentID values.
        /// </summary>
        string GetParentDocumentHref(QueryCloud result)
        {
            StringBuilder html = new StringBuilder();
            html.AppendFormat(@"<div class=""table_div""><ul><li class=""div1""><input name='Files' type='checkbox'value=""{0}""></li>", result.RelateID);
            html.AppendFormat(@"<li class=""div2""><img src=""images/document.gif"" width=""20"" height=""20"" /></li>");

            // Replaces result.Url on the caller's object with a format template, which the next
            // line fills in with the ids.
            result.Url = "/DocSystem/LinkUrl/DocumentForm.aspx?NodeTypeId={0}&RelateID={1}&DocTypeId={2}&NodeTypeType={3}";
            html.AppendFormat(@"<li class=""div3""><font size=4><a href=""{0}"" target=""_blank"">", string.Format(result.Url, result.NodeTypeID, result.RelateID, result.DocTypeId, result.NodeTypeType));
            html.AppendFormat("{0}</a></font><br>", result.Style);
            html.AppendFormat("<font size=-1 color=#008000>{0}</font>", result.RelateCode);

            html.AppendFormat("<br><a href=\"{0}\" target=\"_blank\">",
                string.Format(@"/DocSystem/LinkUrl/CatalogRelate.aspx?DocTypeId={0}&NodeTypeId={1}&RelateID={2}&NodeTypeType={3}&ParentID={4}", result.DocTypeId, result.NodeTypeID, result.RelateID, result.NodeTypeType, result.ParentID));
            html.AppendFormat("{0}</a>&nbsp--&nbsp", "<font size=-1>类目关系</font>");

            html.AppendFormat("<a href=\"{0}\" target=\"_blank\">",
                            string.Format(@"/DocSystem/LinkUrl/VolumeForm.aspx?DocTypeId={0}&NodeTypeId={1}&RelateID={2}&NodeTypeType={3}&ParentID={4}", result.DocTypeId, result.NodeTypeID, result.RelateID, result.NodeTypeType, result.ParentID));
            html.AppendFormat("{0}</a>&nbsp--&nbsp", "<font size=-1>所属案卷</font>");

            html.AppendFormat("<a href=\"{0}\" target=\"_blank\">",
                string.Format(@"/DocSystem/LinkUrl/SameVolumeDocuments.aspx?DocTypeId={0}&NodeTypeId={1}&RelateID={2}&NodeTypeType={3}&ParentID={4}", result.DocTypeId, result.NodeTypeID, result.RelateID, result.NodeTypeType, result.ParentID));
            html.AppendFormat("{0}</a>&nbsp--&nbsp", "<font size=-1>同卷文件</font>");

            // The three GetRuler links differ only in State: view, download and borrow.
            html.AppendFormat("<a href=\"{0}\" target=\"_blank\">",
             string.Format(@"/DocSystem/Relation/GetRuler.aspx?DocTypeId={0}&Ids={1}&State={2}", result.DocTypeId, result.RelateID, "view"));
            html.AppendFormat("{0}</a>&nbsp--&nbsp", "<font size=-1>附件浏览</font>");

            html.AppendFormat("<a href=\"{0}\" target=\"_blank\">", string.Format(@"/DocSystem/Relation/GetRuler.aspx?DocTypeId={0}&Ids={1}&State={2}", result.DocTypeId, result.RelateID, "download"));
            html.AppendFormat("{0}</a>&nbsp--&nbsp", "<font size=-1>附件下载</font>");

            html.AppendFormat("<a href=\"{0}\" target=\"_blank\">", string.Format(@"/DocSystem/Relation/GetRuler.aspx?DocTypeId={0}&Ids={1}&State={2}", result.DocTypeId, result.RelateID, "borrow"));
            html.AppendFormat("{0}</a></li></ul></div>", "<font size=-1>实物借阅</font>");
            return html.ToString();
        }

        /// <summary>
        /// Builds the block for one attached file: an icon chosen by ExtendFileName, for example
        /// images/pdf.png for pdf, then the Style text, Content.Length followed by K, the creation
        /// date as year/month/day, and Abstract.
        /// </summary>
        string GetFileHref(QueryCloud result)
        {
            StringBuilder html = new StringBuilder();
            html.AppendFormat(@"<div class=""table_div1""><ul><li class=""div1""><img src=""{0}""  align='absmiddle'  /></li>", string.Format(@"/drariTro.GoogleSearch/images/{0}.png", result.ExtendFileName));
            html.AppendFormat(@"<li class=""div3""><font size=-1 color=#0000FF>");
            html.AppendFormat("{0}</a></font><br>", result.Style);
            html.AppendFormat("<font size=-1 color=#008000>{0}K &nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;{1}</font><br>", result.Content.Length, result.CreateTime.ToString("yyyy/MM/dd"));
            result.Url = "/DocSystem/Relation/GetRuler.aspx?DocTypeId={0}&Ids={1}&State={2}";
            html.AppendFormat("<font size=-1>{0}</font></li><ul></div>", result.Abstract);
            return html.ToString();
        }
        /// <summary>
        /// Same layout as GetParentDocumentHref, plus an Abstract line under RelateCode; it is used
        /// for every result when the search type is not File.
        /// </summary>
        string GetHref(QueryCloud result)
        {
            StringBuilder html = new StringBuilder();
            html.AppendFormat(@"<div class=""table_div""><ul><li class=""div1""><input name='Files' type='checkbox'value=""{0}"">", result.RelateID);
            html.AppendFormat(@"<li class=""div2""><img src=""images/document.gif"" width=""20"" height=""20"" /></li>");
            result.Url = "/DocSystem/LinkUrl/DocumentForm.aspx?NodeTypeId={0}&RelateID={1}&DocTypeId={2}&NodeTypeType={3}";
            html.AppendFormat(@"<li class=""div3""><font size=4><a href=""{0}"" target=""_blank"">", string.Format(result.Url, result.NodeTypeID, result.RelateID, result.DocTypeId, result.NodeTypeType));
            html.AppendFormat("{0}</a></font><br>", result.Style);

            html.AppendFormat("<font size=-1 color=#008000>{0}</font><br>", result.RelateCode);

            html.AppendFormat("<font size=-1 >{0}</font>", result.Abstract);
            html.AppendFormat("<br><a href=\"{0}\" target=\"_blank\">",
                string.Format(@"/DocSystem/LinkUrl/CatalogRelate.aspx?DocTypeId={0}&NodeTypeId={1}&RelateID={2}&NodeTypeType={3}&ParentID={4}", result.DocTypeId, result.NodeTypeID, result.RelateID, result.NodeTypeType, result.ParentID));
            html.AppendFormat("{0}</a>&nbsp--&nbsp", "<font size=-1>类目关系</font>");

            html.AppendFormat("<a href=\"{0}\" target=\"_blank\">",
                            string.Format(@"/DocSystem/LinkUrl/VolumeForm.aspx?DocTypeId={0}&NodeTypeId={1}&RelateID={2}&NodeTypeType={3}&ParentID={4}", result.DocTypeId, result.NodeTypeID, result.RelateID, result.NodeTypeType, result.ParentID));
            html.AppendFormat("{0}</a>&nbsp--&nbsp", "<font size=-1>所属案卷</font>");

            html.AppendFormat("<a href=\"{0}\" target=\"_blank\">",
                string.Format(@"/DocSystem/LinkUrl/SameVolumeDocuments.aspx?DocTypeId={0}&NodeTypeId={1}&RelateID={2}&NodeTypeType={3}&ParentID={4}", result.DocTypeId, result.NodeTypeID, result.RelateID, result.NodeTypeType, result.ParentID));
            html.AppendFormat("{0}</a>&nbsp--&nbsp", "<font size=-1>同卷文件</font>");

            html.AppendFormat("<a href=\"{0}\" target=\"_blank\">",
             string.Format(@"/DocSystem/Relation/GetRuler.aspx?DocTypeId={0}&Ids={1}&State={2}", result.DocTypeId, result.RelateID, "view"));
            html.AppendFormat("{0}</a>&nbsp--&nbsp", "<font size=-1>附件浏览</font>");

            html.AppendFormat("<a href=\"{0}\" target=\"_blank\">", string.Format(@"/DocSystem/Relation/GetRuler.aspx?DocTypeId={0}&Ids={1}&State={2}", result.DocTypeId, result.RelateID, "download"));
            html.AppendFormat("{0}</a>&nbsp--&nbsp", "<font size=-1>附件下载</font>");

            html.AppendFormat("<a href=\"{0}\" target=\"_blank\">", string.Format(@"/DocSystem/Relation/GetRuler.aspx?DocTypeId={0}&Ids={1}&State={2}", result.DocTypeId, result.RelateID, "borrow"));
            html.AppendFormat("{0}</a></li></ul></div>", "<font size=-1>实物借阅</font>");
            return html.ToString();
        }

        /// <summary>
        /// Fills the scope list from the DocType table with one entry per row, preceded by an
        /// all-types entry.
        /// </summary>
        private void initDocTypeList()
        {
            string cmdSql = "Select * from DocType";
            DataList dataList = new DbTool(dbAccess).SelectList(cmdSql);
            // Clearing after DataBind discards any items bound from the markup, so only the
            // DocType rows remain.
            this.DropDownListScope.DataBind();
            this.DropDownListScope.Items.Clear();
            string str = "";
            for (int i = 0; i < dataList.GetItemCount(); i++)
            {
                str += dataList.GetItem(i).GetAttr("Id") + ",";
            }
            // The first entry's value is every Id joined by commas, e.g. rows 1, 2, 3 give
            // "1,2,3"; with zero rows, str is empty and Substring(0, -1) throws
            // ArgumentOutOfRangeException.
            this.DropDownListScope.Items.Insert(0, new ListItem("全部", str.Substring(0, str.Length - 1)));
            for (int i = 0; i < dataList.GetItemCount(); i++)
            {
                this.DropDownListScope.Items.Insert(i + 1, new ListItem(dataList.GetItem(i).GetAttr("Name"), dataList.GetItem(i).GetAttr("Id")));
            }
        }

        /// <summary>
        /// Writes a plain link from result.Url as already set, followed by the abstract and the URL
        /// itself in green.
        /// </summary>
        string GetNavigate(QueryCloud result)
        {
            StringBuilder html = new StringBuilder();
            html.AppendFormat("<a href=\"{0}\" target=\"_blank\">", result.Url);
            html.AppendFormat("{0}</a><br>", result.Style);
            html.AppendFormat("<font size=-1>{0}</font>", result.Abstract);
            html.AppendFormat("<br><font size=-1 color=#008000>{0}</font>", result.Url);
            return html.ToString();
        }

       
        void ShowTable(string text)
        {
            int recordCount;
            long duration;
            string sql;
            // Makes relative file paths in this request resolve against this page's physical
            // folder.
            Environment.CurrentDirectory = Page.MapPath("./");
            int pageIndex = AspNetPager.CurPage;
            int pageSize = AspNetPager.PageSize;
            string col = "";
            string[] securityValues = null;
            // The security string has the form "userId.v1,v2,"; dropping the last character and
            // splitting on '.' gives the values. For example, "42.3,5," becomes "42.3,5", which
            // yields ["3","5"], while "42." becomes "42", which has no second part, so
            // securityValues stays null.
            string userSecurityClass = GetUserSecurityClass(this.UserState.UserId);
            userSecurityClass = userSecurityClass.Substring(0, userSecurityClass.Length - 1);
            if (userSecurityClass.Split('.').Length > 1)
            {
                securityValues = userSecurityClass.Split('.')[1].Split(',');
            }

            // col is always empty here, and the pager's current page and page size select which
            // slice of results comes back.
            List<QueryCloud> queryCloud = Index.Search(col, DropDownListSearchType.Text,
                DropDownListType.Text, DropDownListScope.Text, text, pageSize, pageIndex,
                DropDownListSort.Text, out recordCount, out duration, out sql, securityValues);

            LabelSql.Text = sql;
            LabelDuration.Text = "用时:" + duration + "ms";
            AspNetPager.CssClass = "A_page2";
            AspNetPager.RecordCount = recordCount;
            AspNetPager.RecordCountButton.Text = "搜索到相关信息:";
            AspNetPager.RecordCountButton.TextFormat = "{0}条&nbsp";
            AspNetPager.PageCountButton.Text = "页数:";
            AspNetPager.PageCountButton.TextFormat = "{0}&nbsp";
            AspNetPager.NextPageButton.Text = "下一页";
            AspNetPager.NextPageButton.CssClass = "next";
            // PageCountButton.TextFormat is assigned three times; the final "{0}&nbsp" is the one
            // in effect.
            AspNetPager.PageCountButton.TextFormat = "&nbsp{0}";
            AspNetPager.PrevPageButton.CssClass = "next";
            AspNetPager.PrevPageButton.Text = "上一页";
            AspNetPager.PageCountButton.TextFormat = "{0}&nbsp";
            AspNetPager.PageNoButton.TextFormat = "&nbsp[{0}]&nbsp";
            // Tracks the ParentIDs whose header block has already been written during this call.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            foreach (QueryCloud result in queryCloud)
            {
                TableList.Style.Add("TABLE-LAYOUT", "fixed");
                TableList.Style.Add(@"width", "100%");
                TableList.Width = 20;
                TableRow row = new TableRow();
                TableCell cell = new TableCell();
                TableRow secondRow = new TableRow();
                TableCell secondCell = new TableCell();
                cell = AddCellStyle(cell, "100");
                cell.CssClass = "f";
                // In File mode, the first file of each parent produces two rows: the parent
                // header, then the file. Later files with the same ParentID produce only the file
                // row. For example, parents A, A, B give A-header, file1, file2, B-header, file3,
                // so files sit under their own header only when results for a parent come one
                // after another.
                if (DropDownListType.Text == "File")
                {
                    // Overwrites recordCount, duration and sql; the pager and labels were already
                    // set from the main search above.
                    QueryCloud queryCloudParent = Index.SearchParent(col, text, pageSize, pageIndex, out recordCount, out duration, out sql, result.ParentID);
                    if (dic.ContainsKey(result.ParentID))
                    {
                        cell.Text = GetFileHref(result);
                    }
                    else
                    {
                        cell.Text = GetParentDocumentHref(queryCloudParent);
                        TableList.Style.Add("TABLE-LAYOUT", "fixed");
                        TableList.Style.Add(@"width", "100%");
                        TableList.Width = 30;
                        secondCell = AddCellStyle(secondCell, "100");
                        secondCell.CssClass = "f";
                        secondCell.Text = GetFileHref(result);
                        secondRow.Cells.Add(secondCell);
                        dic.Add(result.ParentID, result.ParentID);
                    }
                }
                else
                {
                    cell.Text = GetHref(result);
                }
                row.Cells.Add(cell);
                // AddCellStyle returns a new empty cell, so this adds a blank 8% cell after the
                // content cell rather than restyling it.
                cell = AddCellStyle(cell, "8");
                row.Cells.Add(cell);
                if (secondRow.Cells.Count > 0)
                {
                    secondCell = AddCellStyle(secondCell, "8");                    
                    secondRow.Cells.Add(secondCell);
                }
                TableList.Rows.Add(row);
                // secondRow is added even when it has no cells, which happens for every non-first
                // file and in non-File modes.
                TableList.Rows.Add(secondRow);
            }
        }

        /// <summary>
        /// Ignores the cell it is given and returns a new one with fixed layout, word wrapping and
        /// the given width, e.g. "100" becomes width:100%.
        /// </summary>
        public static TableCell AddCellStyle(TableCell cell, string percent)
        {
            cell = new TableCell();
            cell.Style.Add("TABLE-LAYOUT", "fixed");
            cell.Style.Add("WORD-WRAP", "break-word");
            cell.Style.Add(@"width", string.Format("{0}%", percent));
            return cell;
        }

        protected void ButtonSearch_Click(object sender, EventArgs e)
        {
            _Showed = true;
            // An empty search box skips the search, and _Showed still stops Render from running
            // one.
            if (TextBoxSearch.Text != "")
            {
                // A new search resets to page 1, and the text is trimmed here, unlike in the pager
                // and Render paths.
                AspNetPager.CurPage = 1;
                ShowTable(TextBoxSearch.Text.Trim());
            }
        }

        protected void AspNetPager_PageChanged(object sender, AspNetPager.PageArgs e)
        {
            _Showed = true;
            // Keeps the page number the pager just moved to, so the new page of results is
            // fetched.
            if (TextBoxSearch.Text != "")
            {
                ShowTable(TextBoxSearch.Text);
            }
        }

        /// <summary>
        /// Doubles single quotes so a value stays inside its SQL string literal, e.g. O'Neil
        /// becomes O''Neil; null becomes an empty string.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// Maps the login's SourceId to an OgUser Id, then resolves security values from that Id.
        /// When no OgUser row matches, it returns userId + ".NUll" without querying SecurityClass.
        /// </summary>
        private string GetUserSecurityClass(string userId)
        {
            string sql = "select * from OgUser where SourceId='" + EscapeSql(userId) + "'";
            if (dbAccess.CheckIsExist(sql))
            {
                DataList dl = new DbTool(dbAccess).SelectList(sql);
                return GetUserProperty(dl.GetItem(0).GetAttr("Id"));
            }
            else
            {
                return userId + ".NUll";
            }
        }
        /// <summary>
        /// Uses only the first OgUserDocRole row's PropertyId; without any row, it matches
        /// SecurityClass on the user id alone.
        /// </summary>
        private string GetUserProperty(string userId)
        {
            string sql = "select PropertyId from OgUserDocRole where UserId='" + EscapeSql(userId) + "'";
            if (dbAccess.CheckIsExist(sql))
            {
                DataList dl = new DbTool(dbAccess).SelectList(sql);
                return GetSecurityValueByPropertyId(dl.GetItem(0).GetAttr("PropertyId"), userId);
            }
            else
            {
                return GetSecurityValueByUserId(userId);
            }
        }

        private string GetSecurityValueByUserId(string userId)
        {
            // LIKE with % on both sides matches any row whose userId column contains the id as a
            // substring, so 7 also matches 17.
            string cmdSql = "select * from SecurityClass where userId like'%" + EscapeSql(userId) + "%'";
            return GetExistValue(cmdSql);
        }

        private string GetSecurityValueByPropertyId(string propertyId, string userId)
        {
            // A row qualifies if any one of the three columns contains the given id or property id
            // as a substring.
            string cmdSql = "select * from SecurityClass where userId like'%" + EscapeSql(userId) + "%' or UserRoleId like'%" + EscapeSql(propertyId) + "%' or SysRoleId like'%" + EscapeSql(propertyId) + "%'";
            return GetExistValue(cmdSql);
        }

        /// <summary>
        /// Returns the logged-in user's id from UserState, then '.', then every matching
        /// SecurityValue followed by a comma, e.g. "42.3,5,". With no match, it returns just "42.".
        /// The prefix comes from UserState, not from the id used in the query.
        /// </summary>
        private string GetExistValue(string cmdSql)
        {
            string userId = this.UserState.UserId;
            string str = userId + ".";
            if (dbAccess.CheckIsExist(cmdSql))
            {
                DataList dl = new DbTool(dbAccess).SelectList(cmdSql);
                for (int i = 0; i < dl.GetItemCount(); i++)
                {
                    str = str + dl.GetItem(i).GetAttr("SecurityValue") + ",";
                }
                return str;
            }
            else return str;
        }
    }
}
