/*
 * Plain data holder: an id, a variable name and two default strings.
 */
using System;

namespace PhotoManager
{
    public class Item
    {
        public String Id { get; set; }
        public String VariableName { get; set; }
        public String TrueDefaultValue { get; set; }
        public String DefaultValue { get; set; }
    }
}
