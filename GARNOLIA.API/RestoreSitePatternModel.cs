/*
 * Form model for restoring a site pattern, either from an uploaded file or from a named saved
 * pattern, with an option to clear existing site data. Both flags default to true.
 */
using System.IO;
using System.Linq;
using System.Web.Mvc;
using System.Web;

namespace GARNOLIA.API
{
    public class RestoreSitePatternModel
    {
        public RestoreSitePatternModel()
        {
            ClearSiteData = true;
            RestoreFromFile = true;
        }

        public bool RestoreFromFile
        {
            get;
            set;
        }

        public bool ClearSiteData
        {
            get;
            set;
        }

        public Stream FileStream
        {
            get;
            set;
        }

        public string SitePatternName
        {
            get;
            set;
        }

        public SelectListItem[] SitePatternsNames
        {
            get;
            set;
        }

        /// <summary>
        /// A null upload leaves FileStream as it was. Otherwise FileStream takes the posted file's
        /// InputStream.
        /// </summary>
        public void SetFileStream(HttpPostedFileBase file)
        {
            if (file != null)
            {
                FileStream = file.InputStream;
            }
        }

        /// <summary>
        /// Each pattern name becomes a SelectListItem with only Text set, ready for a drop-down.
        /// </summary>
        public void SetSitePatternsNames(string[] patterns)
        {
            SitePatternsNames = patterns.Select(x => new SelectListItem() { Text = x }).ToArray();
        }
    }
}
