/*
 * Form model for creating a site pattern. The user ticks pages, lists and document libraries, and
 * GetSitePatternData turns the ticked choices into a CreateSitePatternData that holds only names.
 * Each selectable thing is wrapped in CreateSitePatternCheckedElement, which starts checked, so
 * anything the form does not uncheck is included. Lists and document libraries are grouped per
 * database through CreatePatternListsCollectionModel. PatternName must be non-empty and must not
 * match an existing pattern.
 */
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;
using GARNOLIA.DataBase;

namespace GARNOLIA.API
{
    public class CreateSitePatternModel
    {
        /// <summary>
        /// The collections start empty rather than null, so GetSitePatternData can loop over them
        /// even when the form posted nothing.
        /// </summary>
        public CreateSitePatternModel()
        {
            PatternName = string.Empty;
            Pages = new List<CreateSitePatternCheckedElement<CreateSitePatternPageData>>();
            Lists = new List<CreatePatternListsCollectionModel>();
            DocumentLibraries = new List<CreatePatternListsCollectionModel>();
        }

        [RequiredCustom]
        [CheckPatternName]
        public string PatternName
        {
            get;
            set;
        }

        public List<CreateSitePatternCheckedElement<CreateSitePatternPageData>> Pages
        {
            get;
            set;
        }

        public List<CreatePatternListsCollectionModel> Lists
        {
            get;
            set;
        }

        public List<CreatePatternListsCollectionModel> DocumentLibraries
        {
            get;
            set;
        }

        /// <summary>
        /// Copies the pattern name, then adds the element Name of each checked page. Page titles
        /// are not carried over.
        /// </summary>
        public CreateSitePatternData GetSitePatternData()
        {
            CreateSitePatternData data = new CreateSitePatternData();
            data.PatternName = PatternName;
            foreach (var item in Pages)
            {
                if (item.Checked)
                {
                    data.Pages.Add(item.Element.Name);
                }
            }
            // Keeps only the checked list names for each database. For example, a database with
            // three lists, two of them checked, gives a collection with those two names. A
            // database with none checked is left out entirely because of the Count test.
            foreach (var item in Lists)
            {
                var collection = new CreatePatternListsCollection();
                collection.DataBase = item.DataBase;
                foreach (var list in item.ListsNames)
                {
                    if (list.Checked)
                    {
                        collection.ListsNames.Add(list.Element.Name);
                    }
                }
                if (collection.ListsNames.Count > 0)
                {
                    data.Lists.Add(collection);
                }
            }
            // Applies the same filtering as for lists, but writes into data.DocumentLibraries.
            foreach (var item in DocumentLibraries)
            {
                var collection = new CreatePatternListsCollection();
                collection.DataBase = item.DataBase;
                foreach (var list in item.ListsNames)
                {
                    if (list.Checked)
                    {
                        collection.ListsNames.Add(list.Element.Name);
                    }
                }
                if (collection.ListsNames.Count > 0)
                {
                    data.DocumentLibraries.Add(collection);
                }
            }

            return data;
        }
    }

    /// <summary>
    /// Pairs one database with the list entries offered for it. DataBase stays null until it is
    /// set.
    /// </summary>
    public class CreatePatternListsCollectionModel
    {
        public CreatePatternListsCollectionModel()
        {
            DataBase = null;
            ListsNames = new List<CreateSitePatternCheckedElement<CreateSitePatternListData>>();
        }

        public DataBaseInfo DataBase
        {
            get;
            set;
        }

        public List<CreateSitePatternCheckedElement<CreateSitePatternListData>> ListsNames
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Wraps an element with a selection flag. Both constructors set Checked to true, so elements
    /// are selected by default.
    /// </summary>
    public class CreateSitePatternCheckedElement<T>
    {
        public CreateSitePatternCheckedElement()
        {
            Checked = true;
        }

        public CreateSitePatternCheckedElement(T element)
        {
            Checked = true;
            Element = element;
        }

        public bool Checked
        {
            get;
            set;
        }

        public T Element
        {
            get;
            set;
        }
    }

    public class CreateSitePatternPageData
    {
        public string Name
        {
            get;
            set;
        }

        public string Title
        {
            get;
            set;
        }
    }

    public class CreateSitePatternListData
    {
        public string Name
        {
            get;
            set;
        }

        public string Title
        {
            get;
            set;
        }
    }
}
