/*
 * Drives the search page over HTTP against the seeded database and checks the scope list, listed
 * results and their order, security filtering, post-backs from lists and paging. Each test opens
 * its own Browser, so state passes between its requests only through the fields Browser posts
 * back. Listed reduces a page to a comma-separated order of ids and file names, so expected
 * results compare as strings.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace GoogleSearch.Tests
{
    // The search page (Default.aspx) under the host that start.sh runs, on the seed of DocSystem.sql.
    public class DefaultPageTests : IClassFixture<SiteFixture>
    {
        readonly SiteFixture site;

        public DefaultPageTests(SiteFixture site)
        {
            this.site = site;
        }

        Browser Open(string userId)
        {
            // The fixture's address names a default user; replacing its UserId value makes the
            // page serve the request as another user.
            return new Browser(site.Address.Replace("UserId=zhangsan", "UserId=" + userId));
        }

        Browser Search(string userId, params string[] namesAndValues)
        {
            Browser browser = Open(userId);
            // Appending the search button's name and caption makes the post-back look like a click
            // on that button.
            browser.Post(namesAndValues.Concat(new[] { "ButtonSearch", "搜索" }).ToArray());
            return browser;
        }

        // The RelateIDs of the listed documents, and the names of the listed files, in their order.
        static string Listed(string html)
        {
            // The first alternative captures a document's checkbox value and the second a file
            // name in blue text; each match fills only one group, so joining both gives whichever
            // matched.
            return string.Join(",", Regex.Matches(html, "type='checkbox'value=\"([^\"]*)\"|color=#0000FF>([^<]*)")
                .Cast<Match>().Select(m => m.Groups[1].Value + m.Groups[2].Value));
        }

        [Fact]
        public void ScopeListsAllDocumentTypesThenEachType()
        {
            string html = Open("zhangsan").Html;

            string scope = Regex.Match(html, "<select name=\"DropDownListScope\".*?</select>", RegexOptions.Singleline).Value;
            string[] options = Regex.Matches(scope, "<option[^>]*value=\"([^\"]*)\">([^<]*)</option>")
                .Cast<Match>().Select(m => m.Groups[2].Value + "=" + m.Groups[1].Value).ToArray();
            // The first option joins every type id, so choosing it searches all types.
            Assert.Equal(new[] { "全部=1,2,3", "文书档案=1", "合同档案=2", "科技档案=3" }, options);
        }

        [Fact]
        public void PhraseFindsTheDocumentsOfTheChosenType()
        {
            Browser browser = Search("zhangsan", "TextBoxSearch", "年度工作报告", "DropDownListScope", "1");

            Assert.Equal("2,1", Listed(browser.Html));
            Assert.Contains("搜索到相关信息:2条", browser.Html);
            Assert.Matches("<span id=\"LabelSql\">select .*年度工作报告.*</span>", browser.Html);
            Assert.Matches("<span id=\"LabelDuration\">用时:\\d+ms</span>", browser.Html);
        }

        [Fact]
        public void FilesAreListedUnderTheirDocumentWhichIsShownOnce()
        {
            Browser browser = Search("zhangsan", "TextBoxSearch", "年度工作报告", "DropDownListScope", "1", "DropDownListType", "File");

            // Each document id comes first, followed by the names of its files.
            Assert.Equal("1,2025年度工作报告正文.doc,2025年度工作报告附表.xls,2,2026年度工作报告.pdf", Listed(browser.Html));
        }

        [Fact]
        public void UsersSeeOnlyTheDocumentsOfTheirSecurityClasses()
        {
            Assert.Equal("7,6", Listed(Search("zhangsan", "TextBoxSearch", "桥梁").Html));
            Assert.Equal("6", Listed(Search("lisi", "TextBoxSearch", "桥梁").Html));
            // A user with no security classes gets an empty list.
            Assert.Equal("", Listed(Search("nobody", "TextBoxSearch", "桥梁").Html));
        }

        [Fact]
        public void SearchWithAnEmptyBoxShowsNoResults()
        {
            Browser browser = Search("zhangsan", "TextBoxSearch", "");

            // Neither a result row nor the pager is rendered.
            Assert.DoesNotContain("<tr>", browser.Html);
            Assert.DoesNotContain("id=\"AspNetPager\"", browser.Html);
        }

        // Changing a list posts back without a button: the page searches again from page 1.
        [Theory]
        [InlineData("DropDownListScope", "2", "年度工作报告", "4")]
        [InlineData("DropDownListSort", "Title", "年度工作报告", "1,2,4")]
        [InlineData("DropDownListSearchType", "AllWords", "桥梁 报告", "7")]
        [InlineData("DropDownListSearchType", "Phrase", "桥梁 报告", "")]
        public void ChangingAListSearchesAgain(string list, string value, string text, string listed)
        {
            Browser browser = Search("zhangsan", "TextBoxSearch", text);

            // Setting __EVENTTARGET to the list's name mimics the automatic post-back a browser
            // fires on change, with no button in the form.
            browser.Post("__EVENTTARGET", list, list, value);

            Assert.Equal(listed, Listed(browser.Html));
        }

        [Fact]
        public void PagerPagesThroughTheResults()
        {
            Browser browser = Search("zhangsan", "TextBoxSearch", "档案");
            Assert.Equal("2,7,4,5,3", Listed(browser.Html));
            Assert.Contains("<span>搜索到相关信息:7条&nbsp</span><span>页数:2&nbsp</span>", browser.Html);

            // The next link's post-back call carries the pager's id and target page; posting them
            // as __EVENTTARGET and __EVENTARGUMENT reproduces a click. The first page lists 5 of
            // the 7 results, so page 2 holds the remaining 2.
            Match next = Regex.Match(browser.Html, "__doPostBack\\(&#39;(\\w+)&#39;,&#39;(\\d+)&#39;\\)\">下一页</a>");
            browser.Post("__EVENTTARGET", next.Groups[1].Value, "__EVENTARGUMENT", next.Groups[2].Value);
            Assert.Equal("6,1", Listed(browser.Html));
            // On page 2 the current page number is rendered as a span, not a link.
            Assert.Contains("<span>&nbsp[2]&nbsp</span>", browser.Html);

            Match first = Regex.Match(browser.Html, "__doPostBack\\(&#39;(\\w+)&#39;,&#39;(\\d+)&#39;\\)\">&nbsp\\[1\\]&nbsp</a>");
            browser.Post("__EVENTTARGET", first.Groups[1].Value, "__EVENTARGUMENT", first.Groups[2].Value);
            Assert.Equal("2,7,4,5,3", Listed(browser.Html));
        }
    }
}
