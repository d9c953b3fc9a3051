/*
 * Holds a named field with a default, a current value and a comment type as settable strings; each
 * Copy method returns one of them unchanged.
 */
using System;

namespace PhotoManager
{
    public class Field
    {
        public String FieldName { get; set; }
        public String FieldDefault { get; set; }
        public String FieldValue { get; set; }
        public String CommentType { get; set; }

        public string CopyName()
        {
            return FieldName;
        }

        public string CopyValue()
        {
            return FieldValue;
        }

        /// <summary>
        /// Returns the stored default, which is kept apart from FieldValue.
        /// </summary>
        public string CopyDefault()
        {
            return FieldDefault;
        }

        public string CopyType()
        {
            return CommentType;
        }

    }
}
