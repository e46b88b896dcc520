/*
 * Defines the in-memory shape of a full site pattern: pages, master pages, and lists and document
 * libraries grouped by database. Each list carries its ListData definition and its folders and
 * items. Each item is a set of column/value string pairs. The constructors create every collection
 * and set the strings to empty, so walking the tree needs no null checks except on
 * SitePatternListsData.DataBase, which starts as null.
 */
using GARNOLIA.DataBase;
using System.Collections.Generic;

namespace GARNOLIA.API
{
    public class SitePatternData
    {
        public SitePatternData()
        {
            Pages = new List<PageData>();
            MasterPages = new List<MasterPageData>();
            Lists = new List<SitePatternListsData>();
            DocumentLibraries = new List<SitePatternListsData>();
        }
        public List<PageData> Pages { get; set; }
        public List<MasterPageData> MasterPages { get; set; }
        public List<SitePatternListsData> Lists { get; set; }
        public List<SitePatternListsData> DocumentLibraries { get; set; }
    }
    public class SitePatternListsData
    {
        public SitePatternListsData()
        {
            // Left null until the DataBaseInfo that owns these lists is assigned.
            DataBase = null;
            Lists = new List<SitePatternListData>();
        }
        public DataBaseInfo DataBase { get; set; }
        public List<SitePatternListData> Lists { get; set; }
    }
    public class SitePatternListData
    {
        public SitePatternListData()
        {
            // Starts as a new GARNOLIA.DataBase.ListData, so List is never null right after
            // construction.
            List = new DataBase.ListData();
            ListItems = new List<SitePatternListItemData>();
            Folders = new List<SitePatternListItemData>();
        }
        public DataBase.ListData List { get; set; }
        /// <summary>
        /// Folders and ListItems use the same SitePatternListItemData shape and are kept in
        /// separate collections.
        /// </summary>
        public List<SitePatternListItemData> Folders { get; set; }
        public List<SitePatternListItemData> ListItems { get; set; }
    }
    public class SitePatternListItemData
    {
        public SitePatternListItemData()
        {
            Values = new List<SitePatternListItemValueData>();
        }
        /// <summary>
        /// Each entry pairs a column with a value, both stored as strings.
        /// </summary>
        public List<SitePatternListItemValueData> Values { get; set; }
    }
    public class SitePatternListItemValueData
    {
        public SitePatternListItemValueData() 
        {
            // Both strings start empty, not null.
            Column = string.Empty;
            Value = string.Empty;
        }
        public string Column { get; set; }
        public string Value { get; set; }
    }
}
