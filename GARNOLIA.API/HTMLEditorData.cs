/*
 * Holds the settings for one embedded HTML editor and turns them into text fragments for its
 * configuration. The constructor runs Init, which gives every property a default: a random numeric
 * Id, empty strings and a size of 40 by 80. GetTextAreaClass puts the Id into a wrapper class
 * name. GetSetScriptDir makes the folder end in exactly one slash. GetSetCSS emits a content_css
 * entry only when a stylesheet is set.
 */
#region Using

using System;
#endregion

namespace GARNOLIA.API
{
    /// <summary>
    ///  Ответственный за инициализацию HTML Редактора
    /// </summary>
    public class HTMLEditorData
    {
        #region Fields (1) 

        /// <summary>
        /// Шаблон для генерации класса обертки
        /// </summary>
        private const string TEXT_AREA_CLASS_PATTERN = "tinymce-{0}-0";
        #endregion 
        #region Constructors (1) 

        /// <summary>
        /// Initializes a new instance of the <see cref="HTMLEditorData"/> class.
        /// </summary>
        public HTMLEditorData()
        {
            // Init runs before any caller assignment, so values set later through the properties
            // replace these defaults.
            Init();
        }
        #endregion Constructors 

        #region Properties (6) 

        /// <summary>Получает значение идентификатора, добавляемого к классу
        /// необходимое для решения проблемы нескольких компонентов tinymce на одной
        /// странице./&gt; </summary>
        /// <value>Идентификатор добавляемый к классу <see cref="String"/>.</value>
        public string Id { get; set; }

        /// <summary>Получает или задает имя файла css для применения к содержимомму
        /// \ <see cref="T:System.Web.UI.WebControls.TextBox"/> контрола.</summary>
        /// <value>Имя файла  css<see cref="String"/>.</value>
        public string CSS { get; set; }

        /// <summary>Свойство  <see cref="T:HTMLEditorData"/> class.
        /// Получает или задает содержимое в формате HTML.</summary>
        public string HTML { get; set; }

        /// <summary>Получает и задает путь каталога tinymce  плагинов.</summary>
        /// <value>строка, представляющая путь к плагинам в содержимом.</value>
        public string ScriptDir { get; set; }

        /// <summary>Получает или задает Количество строк, отображаемых в контроле.</summary>
        /// <value>The количество строк.</value>
        public int Rows { get; set; }

        /// <summary>Получает или устанавливает ширину элемульта управления.</summary>
        /// <value>The ширина.</value>
        public int Columns { get; set; }
        #endregion 
        #region Methods (4) 

        /// <summary>
        /// Gets the text area class.
        /// </summary>
        /// <returns>A <see cref="System.String"/> that represents the text area class.</returns>
        public string GetTextAreaClass()
        {
            // With Id "12345" this yields "tinymce-12345-0". A null Id is formatted as empty,
            // which gives "tinymce--0".
            return string.Format(TEXT_AREA_CLASS_PATTERN, Id);
        }

        /// <summary>
        /// Gets the set script dir.
        /// </summary>
        /// <returns>A <see cref="System.String"/> that represents the set script dir.</returns>
        public string GetSetScriptDir()
        {
            if (!string.IsNullOrEmpty(ScriptDir))
            {
                // TrimEnd removes every trailing slash before a single one is appended, so
                // "scripts/tinymce//" becomes "scripts/tinymce/". A folder made only of slashes
                // yields "/".
                return string.Format("{0}/", ScriptDir.TrimEnd('/'));
            }

            // A null or empty folder gives an empty string, never a lone slash.
            return string.Empty;
        }

        /// <summary>
        /// Gets the set CSS.
        /// </summary>
        /// <returns>A <see cref="System.String"/> that represents the set CSS.</returns>
        public string GetSetCSS()
         {

            if (!string.IsNullOrEmpty(CSS))
            {
                // The trailing comma lets this entry come before further entries in the
                // configuration. The file name is placed between the quotes exactly as given,
                // without escaping.
                return string.Format("content_css: \"{0}\",", CSS);
            }

            // When no stylesheet is set, the content_css entry is left out entirely.
            return string.Empty;
         }

        private void Init()
        {
            // A new Guid's hash with the sign bit cleared is a non-negative int, so the Id is a
            // string of decimal digits with no sign, different for editors made at the same time.
            Id = (Guid.NewGuid().GetHashCode() & int.MaxValue).ToString();
            CSS = string.Empty;
            HTML = string.Empty;
            ScriptDir = string.Empty;
            Rows = 40;
            Columns = 80;
        }
        #endregion Methods 
    }
}
