/*
 * Attribute that carries a display name, set once by its constructor and read through Name.
 */
using System;

namespace DBService.Common
{
    public class DisplayAttribute : Attribute
    {
        private string st;
        public DisplayAttribute(string name)
        {
            Name = name;
        }

        public string Name
        {
            get { return st; }
            private set { st = value; }
        }
    }
}
