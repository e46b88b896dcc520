/*
 * Marks a property as a stored column by its static name and SQLColumnType, passing the static
 * name on to the SQLinq column attribute; the title defaults to the static name unless one is
 * given. ReadData and AllDataColumns find system and list columns through it.
 */
using System;

namespace GARNOLIA.DataBase
{
    public class AllDataItemAttribute : SQLinq.SQLinqColumnAttribute
    {
        public AllDataItemAttribute(string staticColumnName, SQLColumnType type)
            :base(staticColumnName)
        {
            this.StaticName = staticColumnName;
            this.Title = staticColumnName;
            this.Type = type;
        }

        public AllDataItemAttribute(string staticColumnName, string title, SQLColumnType type)
            : base(staticColumnName)
        {
            this.StaticName = staticColumnName;
            this.Title = title;
            this.Type = type;
        }

        public string StaticName { get; set; }

        public string Title { get; set; }

        public SQLColumnType Type { get; set; }
    }
}
