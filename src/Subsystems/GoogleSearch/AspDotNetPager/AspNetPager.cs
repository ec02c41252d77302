/*
 * Renders a div of spans and post-back links from RecordCount, PageSize and CurPage, and turns a
 * clicked link back into a page number on the next request. RenderContents picks each button's
 * target page. RenderButton turns a non-zero target into a post-back hyperlink. RaisePostBackEvent
 * receives that page as a string. CurPage is kept in view state, so it survives between
 * post-backs. RecordCount and PageSize are plain properties, so the hosting page must set them on
 * each request before rendering.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Eaglet.Workroom.drariTro.Eltemex.AspDotNetPager
{
    /// <summary>
    /// A pager: the record count, the page count, a previous link, the page numbers and a next link.
    /// A link posts back to the pager, which sets CurPage to its page and raises PageChanged.
    /// </summary>
    public class AspNetPager : WebControl, IPostBackEventHandler
    {
        /// <summary>
        /// Display settings of one pager item: Text is written before the value formatted through
        /// TextFormat, and a non-empty CssClass becomes the element's class.
        /// </summary>
        public class PageButton
        {
            public string Text { get; set; }
            public string TextFormat { get; set; } = "{0}";
            public string CssClass { get; set; }
        }

        public class PageArgs : EventArgs
        {
            public PageArgs(int curPage)
            {
                CurPage = curPage;
            }

            public int CurPage { get; private set; }
        }

        public delegate void PageChangedEventHandler(object sender, PageArgs e);

        public event PageChangedEventHandler PageChanged;

        public PageButton RecordCountButton { get; } = new PageButton();
        public PageButton PageCountButton { get; } = new PageButton();
        public PageButton PrevPageButton { get; } = new PageButton();
        public PageButton NextPageButton { get; } = new PageButton();
        public PageButton PageNoButton { get; } = new PageButton();

        public int PageSize { get; set; } = 10;
        public int RecordCount { get; set; }

        public int CurPage
        {
            // Falls back to page 1 when no page has been stored yet, as on the first request.
            get { return ViewState["CurPage"] == null ? 1 : (int)ViewState["CurPage"]; }
            set { ViewState["CurPage"] = value; }
        }

        int PageCount
        {
            // Ceiling division, with PageSize expected to be positive: 21 records at 10 per page
            // give (21 + 9) / 10 = 3 pages, and 0 records give 0 pages, so no page numbers are
            // rendered.
            get { return (RecordCount + PageSize - 1) / PageSize; }
        }

        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            // The count buttons pass page 0, so they render as plain spans.
            RenderButton(writer, RecordCountButton, RecordCount, 0);
            RenderButton(writer, PageCountButton, PageCount, 0);
            // A target of 0 renders previous as a span on page 1, and the same rule makes next and
            // the current page number spans; with CurPage 2 of 3, previous links to 1 and next to
            // 3.
            RenderButton(writer, PrevPageButton, "", CurPage > 1 ? CurPage - 1 : 0);
            for (int page = 1; page <= PageCount; page++)
            {
                RenderButton(writer, PageNoButton, page, page == CurPage ? 0 : page);
            }
            RenderButton(writer, NextPageButton, "", CurPage < PageCount ? CurPage + 1 : 0);
        }

        // Writes the button's text and value; as a link to the page when page is not 0.
        void RenderButton(HtmlTextWriter writer, PageButton button, object value, int page)
        {
            if (!string.IsNullOrEmpty(button.CssClass))
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Class, button.CssClass);
            }
            if (page > 0)
            {
                // The true argument registers this page number for event validation, so
                // ValidateEvent in RaisePostBackEvent accepts it on post-back.
                writer.AddAttribute(HtmlTextWriterAttribute.Href, Page.ClientScript.GetPostBackClientHyperlink(this, page.ToString(), true));
            }
            // Attributes added above attach to this tag, so they must be added before
            // RenderBeginTag.
            writer.RenderBeginTag(page > 0 ? HtmlTextWriterTag.A : HtmlTextWriterTag.Span);
            writer.Write(button.Text + string.Format(button.TextFormat, value));
            writer.RenderEndTag();
        }

        public void RaisePostBackEvent(string eventArgument)
        {
            // Throws for an argument that was not registered while rendering, before the argument
            // is parsed.
            Page.ClientScript.ValidateEvent(UniqueID, eventArgument);
            // CurPage is stored before PageChanged fires, so handlers see the new page both in
            // e.CurPage and in the property.
            CurPage = int.Parse(eventArgument);
            if (PageChanged != null)
            {
                PageChanged(this, new PageArgs(CurPage));
            }
        }
    }
}
