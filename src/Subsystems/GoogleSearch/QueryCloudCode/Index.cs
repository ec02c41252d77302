using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using Eltemex.Common;
using Eltemex.Data;

namespace Hubble.drariTro.Eltemex.QueryCloudCode
{
    /// <summary>
    /// Searches the QueryCloud table of the DocSystem database: documents (Type 'Document') and their attached files (Type 'File').
    /// </summary>
    public static class Index
    {
        const string DefaultColumns = "Style,Abstract,Content";

        /// <param name="col">the columns to search, comma separated; empty for title, abstract and content</param>
        /// <param name="searchType">"AllWords": every word of the text, anywhere; else the text as one phrase</param>
        /// <param name="type">"File" for attached files, else documents</param>
        /// <param name="scope">the document type ids to search in, comma separated</param>
        /// <param name="sort">"Title": by title; else the newest first</param>
        /// <param name="pageIndex">the page to read, counted from 1</param>
        /// <param name="securityValues">the security values the user may see; null for all</param>
        public static List<QueryCloud> Search(string col, string searchType, string type, string scope, string text,
            int pageSize, int pageIndex, string sort, out int recordCount, out long duration, out string sql, string[] securityValues)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // Any type other than "File" searches documents.
            bool file = type == "File";
            // scope must not be null. An empty scope becomes in (''), which only an empty
            // DocTypeId matches.
            string where = "Type = '" + (file ? "File" : "Document") + "' and DocTypeId in (" + InList(scope.Split(',')) + ")";
            // null leaves out the filter, so every security value is searched.
            if (securityValues != null)
            {
                where += " and SecurityValue in (" + InList(securityValues) + ")";
            }
            // With no col, Style, Abstract and Content are searched.
            string[] columns = (string.IsNullOrEmpty(col) ? DefaultColumns : col).Split(',');
            // For AllWords, "a  b" gives the words a and b, and text of only spaces gives no word
            // and so no text condition. Otherwise the whole text, spaces included, is one phrase.
            // A null text throws.
            string[] words = searchType == "AllWords" ? text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries) : new[] { text };
            // Each word adds its own condition, so every word must match, each in any column. For
            // example, the word x over Style,Abstract gives (Style like '%x%' or Abstract like
            // '%x%').
            foreach (string word in words)
            {
                where += " and (" + string.Join(" or ", Array.ConvertAll(columns, c => c + " like '%" + Escape(word) + "%'")) + ")";
            }
            // Files are sorted by ParentID first, so each document's files come together.
            string order = (file ? "ParentID, " : "") + (sort == "Title" ? "Style" : "CreateTime desc");

            // Each of the two queries below opens its own connection from the DocSystemCntString
            // setting.
            DbTool dbTool = Open();
            // Counts every match, not only this page, so the pager can count its pages.
            recordCount = int.Parse(dbTool.SelectList("select count(*) as Total from QueryCloud where " + where).GetItem(0).GetAttr("Total"));
            // pageIndex counts from 1: page 3 at 5 a page gives offset 10.
            sql = "select * from QueryCloud where " + where + " order by " + order + " limit " + pageSize + " offset " + (pageIndex - 1) * pageSize;
            List<QueryCloud> result = Read(dbTool.SelectList(sql));
            duration = watch.ElapsedMilliseconds;
            return result;
        }

        /// <summary>
        /// The document that the file of the given ParentID is attached to.
        /// </summary>
        public static QueryCloud SearchParent(string col, string text, int pageSize, int pageIndex,
            out int recordCount, out long duration, out string sql, string parentId)
        {
            Stopwatch watch = Stopwatch.StartNew();
            sql = "select * from QueryCloud where Type = 'Document' and RelateID = '" + Escape(parentId) + "'";
            List<QueryCloud> result = Read(Open().SelectList(sql));
            recordCount = result.Count;
            duration = watch.ElapsedMilliseconds;
            // Only the first matching document is returned; null when there is none.
            return result.Count > 0 ? result[0] : null;
        }

        static DbTool Open()
        {
            return new DbTool(new DbAccess(Config.Get("System", "DocSystemCntString")));
        }

        static string Escape(string value)
        {
            // Doubles single quotes so a value stays inside its SQL string literal: it's becomes
            // it''s.
            return value.Replace("'", "''");
        }

        static string InList(string[] values)
        {
            // {"1","2"} gives '1','2'.
            return "'" + string.Join("','", Array.ConvertAll(values, Escape)) + "'";
        }

        static List<QueryCloud> Read(DataList list)
        {
            List<QueryCloud> result = new List<QueryCloud>();
            for (int i = 0; i < list.GetItemCount(); i++)
            {
                DataStore item = list.GetItem(i);
                // CreateTime must parse with the invariant culture, or Read throws. A NULL
                // CreateTime reads as "" and throws too. Url is not set here.
                result.Add(new QueryCloud
                {
                    RelateID = item.GetAttr("RelateID"),
                    NodeTypeID = item.GetAttr("NodeTypeID"),
                    DocTypeId = item.GetAttr("DocTypeId"),
                    NodeTypeType = item.GetAttr("NodeTypeType"),
                    Style = item.GetAttr("Style"),
                    RelateCode = item.GetAttr("RelateCode"),
                    Abstract = item.GetAttr("Abstract"),
                    ParentID = item.GetAttr("ParentID"),
                    ExtendFileName = item.GetAttr("ExtendFileName"),
                    Content = item.GetAttr("Content"),
                    CreateTime = DateTime.Parse(item.GetAttr("CreateTime"), CultureInfo.InvariantCulture)
                });
            }
            return result;
        }
    }
}
