/*
 * Empties the recycle bin in one pass. Lists and document libraries marked deleted are removed
 * through their own data sources, then Pages.ClearAll runs, then deleted items in data lists and
 * deleted files in document libraries are cleared. Whole lists are removed before individual
 * deleted items are handled.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using GARNOLIA.DataBase;

namespace GARNOLIA.API
{
    public class Cart
    {
        public static void ClearAll(IDataLibraryAccess dataSource, IDocumentLibraryAccess documentsDataSource)
        {
            var deletedLists = dataSource.DataAdapter.Lists.GetAllDeletedLists();
            dataSource.DataAdapter.Lists.ClearLists(deletedLists.Cast<ListData>().Select(x => x.Id).ToArray());

            var deletedDocuments = documentsDataSource.DataAdapter.Lists.GetAllDeletedLists();
            documentsDataSource.ClearDocumentLibraries(deletedDocuments.Cast<ListData>().Select(x => x.Id).ToArray());

            Pages.ClearAll();
            var deletedItems = dataSource.DataAdapter.AllData.GetDeletedItemsFromAllLists();
            foreach (var item in deletedItems)
            {
                // Called with the owning list of each deleted item returned above.
                dataSource.DataAdapter.AllData.ClearDeletedItems(item.List);
            }

            var deletedFiles = documentsDataSource.DataAdapter.AllData.GetDeletedItemsFromAllLists();
            foreach (var item in deletedFiles)
            {
                documentsDataSource.ClearFiles(item.List);
            }

        }
    }
}
