/*
 * Describes a named preset with background and text colours and a list of comments, and offers a
 * shallow whole-preset copy and a separate per-comment copy. CommentComparer matches comments by
 * name and value for equality checks and hashing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Xamarin.Forms;

namespace PhotoManager
{
    public class Preset
    {
        public string Name { get; set; }
        public Color BackgroundColor { get; set; }
        public Color TextColor { get; set; }
        public List<Comment> Comments { get; set; }

        public Preset Copy()
        {
            // The new Preset shares this Comments list, so edits to either show in both;
            // CopyComments gives independent comment objects.
            return new Preset() { Name = this.Name, BackgroundColor = this.BackgroundColor, Comments = this.Comments, TextColor = this.TextColor};
        }

        public List<Comment> CopyComments()
        {
            var newcomments = new List<Comment>();

            // A null Comments list throws here; an empty one gives an empty list.
            foreach (var p in this.Comments)
            {
                var newcomment = new Comment() { CommentName = p.CommentName, CommentValue = p.CommentValue, CommentType = p.CommentType };
                newcomments.Add(newcomment);
            }
            return newcomments;
        }

        public string CopyName()
        {
            return Name;
        }

        public Color CopyBackgroundColor()
        {
            return BackgroundColor;
        }

        public Color CopyTextColor()
        {
            return TextColor;
        }
    }

    /// <summary>
    /// CommentType is ignored, so comments differing only in type count as equal.
    /// </summary>
    class CommentComparer : IEqualityComparer<Comment>
    {
        public bool Equals(Comment x, Comment y)
        {
            if (Object.ReferenceEquals(x, y))
            {
                return true;
            }

            // Two nulls already returned true above, so reaching here with one null means unequal.
            if (x == null || y == null)
            {
                return false;
            }

            // Find if the comments are of the same name and value
            return x.CommentName == y.CommentName &&
                   x.CommentValue == y.CommentValue;
        }

        public int GetHashCode(Comment comment)
        {
            if (comment == null)
            {
                return 0;
            }

            int hashcommentName = comment.CommentName == null ? 0 : comment.CommentName.GetHashCode();
            int hashcommentCode = comment.CommentValue == null ? 0 : comment.CommentValue.GetHashCode();

            // Equal name and value give equal hashes, as Equals requires; a null part counts as 0.
            return hashcommentName ^ hashcommentCode;
        }
    }
}
