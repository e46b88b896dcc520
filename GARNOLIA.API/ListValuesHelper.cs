/*
 * Copies posted form values into a new ListValues row, keeping only the first value of each key.
 * Each form key is used directly as an index into the row's collection.
 */
using GARNOLIA.DataBase.ListsValues;
using GARNOLIA.DataBase;
using System.Web;
using System.Web.Mvc;
using System.Web.Profile;

namespace GARNOLIA.API
{
    public class ListValuesHelper
    {
        public static ListValueCollection ParseFormCollection(FormCollection formCollection)
        {
            var listValues = ListValues.GetRow();

            foreach (string key in formCollection.AllKeys)
                listValues[key].Value = formCollection.GetValues(key)[0];


            return listValues;
        }


    }
}
