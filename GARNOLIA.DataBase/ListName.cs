/*
 * Attribute naming a list by its static name and a display title, which defaults to the static
 * name when only one is given.
 */
using System;

namespace GARNOLIA.DataBase
{
    public class ListName : Attribute
    {
        public ListName(string staticName)
        {
            this.StaticName = staticName;
            this.Title = staticName;
        }

        public ListName(string staticName, string title)
        {
            this.StaticName = staticName;
            this.Title = title;
        }

        public string StaticName { get; set; }
        public string Title { get; set; }
    }
}
