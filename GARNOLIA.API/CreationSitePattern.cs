/*
 * Defines the input shape for building a site pattern. It holds a pattern name, page and
 * master-page names, and list and document-library names grouped by the database they belong to.
 * The constructors fill every collection and leave DataBase as null.
 */
using GARNOLIA.DataBase;
using System.Collections.Generic;

namespace GARNOLIA.API
{
    public class CreateSitePatternData
    {
        public CreateSitePatternData()
        {
            PatternName = string.Empty;
            Lists = new List<CreatePatternListsCollection>();
            DocumentLibraries = new List<CreatePatternListsCollection>();
            Pages = new List<string>();
            MasterPages = new List<string>();
        }
        public string PatternName { get; set; }
        public List<CreatePatternListsCollection> Lists { get; set; }
        public List<CreatePatternListsCollection> DocumentLibraries { get; set; }
        public List<string> Pages { get; set; }
        public List<string> MasterPages { get; set; }
    }
    public class CreatePatternListsCollection
    {
        public CreatePatternListsCollection()
        {
            // Null until a caller assigns the DataBaseInfo that the names in ListsNames belong to.
            DataBase = null;
            ListsNames = new List<string>();
        }
        public DataBaseInfo DataBase { get; set; }
        public List<string> ListsNames { get; set; }
    }
}
