/*
 * View model for one comment in a thread. It exposes the backing Comment's fields, strips markup
 * from the body, and builds a VMComment for every reply, recursively, so constructing a root
 * builds its whole subtree. Nesting depth comes from walking the Comment's Parent links, so Parent
 * and Replies must already be linked before construction, as VMComments.InitializeComments does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using EvlaBex.Base.Platform;
namespace EvlaBex.Base.Models
{
    public class VMComment : AVM
    {
        Comment _BackingComment;
        List<VMComment> _replies;

        public long ArticleId
        {
            get { return GetValue<long>(() => ArticleId); }
            private set { SetValue<long>(value, () => ArticleId); }
        }

        public bool IsRepliesVisible
        {
            // A comment with no replies always reports true, whatever value was stored, so only
            // comments that have replies can appear collapsed.
            get { return (Replies.Count() <= 0 || GetValue<bool>(() => IsRepliesVisible)); }

            set 
            {
                // Showing or hiding cascades through the whole subtree: each reply's IsVisible is
                // set, and its own IsRepliesVisible setter recurses into its replies.
                foreach (var reply in this.Replies)
                {
                    reply.IsVisible = value;
                    reply.IsRepliesVisible = value;
                }
                
                SetValue<bool>(value, () => IsRepliesVisible); 
            }
        }

        public bool IsVisible
        {
            get { return GetValue<bool>(() => IsVisible); }
            set { SetValue<bool>(value, () => IsVisible); }
        }

        public Comment Comment
        {
            get { return _BackingComment; }
        }

        public string Body
        {
            get { return FormatBody(_BackingComment.Body); }
        }

        public int NestingDepth
        {
            get { return GetValue<int>(() => NestingDepth); }
            private set { SetValue<int>(value, () => NestingDepth); }
        }

        public IEnumerable<VMComment> Replies
        {
            get { return this._replies; }
        }

        public long CommentId
        {
            get { return this._BackingComment.Id; }
        }

        public DateTime CreatedOn
        {
            get { return this._BackingComment.CreatedOn; }
        }

        public string Title
        {
            get { return this._BackingComment.Title; }
        }

        public string UserName
        {
            get { return this._BackingComment.UserName; }
        }

        public VMComment(long articleId, Comment comment)
        {
            this._BackingComment = comment;
            this.ArticleId = articleId;
            // Sets the stored value directly instead of through the property setter, because the
            // setter iterates Replies and _replies is still null until the last line.
            SetValue<bool>(true, () => IsRepliesVisible);
            this.IsVisible = true;
            // Depth counts Parent links: a top-level comment is 0, and a reply to a reply is 2.
            this.NestingDepth = GetNestingDepth(comment);
            this._replies = GenerateReplies(articleId, comment);
        }

        private static string FormatBody(string body)
        {
            // Decoding comes first, so encoded tags are stripped too: "&lt;b&gt;hi&lt;/b&gt;"
            // becomes "hi".
            body = Factory.HttpUtility.HtmlDecode(body);
            // Removes every span from "<" to the nearest following ">"; a "<" with no closing ">"
            // is left in place.
            return Regex.Replace(body, "<[^>]*>", string.Empty);
        }

        private static List<VMComment> GenerateReplies(long articleId, Comment comment)
        {
            var replies = new List<VMComment>();
            foreach (var reply in comment.Replies)
            {
                replies.Add(new VMComment(articleId, reply));
            }

            return replies;
        }

        private static int GetNestingDepth(Comment c)
        {
            int depth = 0;
            while (c.Parent != null)
            {
                depth++;
                c = c.Parent;
            }
            return depth;
        }
    }
}
