/*
 * Holds one named comment with a value and a type as settable strings; each Copy method returns
 * the matching property as is.
 */
namespace PhotoManager
{
    public class Comment
    {
        public string CommentName { get; set; }
        public string CommentValue { get; set; }
        public string CommentType { get; set; }

        public string CopyName()
        {
            return CommentName;
        }

        public string CopyValue()
        {
            return CommentValue;
        }

        public string CopyType()
        {
            return CommentType;
        }

    }
}
