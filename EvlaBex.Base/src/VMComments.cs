/*
 * Holds the comment thread for one article. Load fetches the comments, and InitializeComments
 * links each to its parent and flattens the tree into the Comments array in display order.
 * AddComment posts a new comment, then rebuilds the same way from the current comments plus the
 * new one. Replies appear right after their parent, and VMComment.NestingDepth carries the
 * indentation. Posting uses the ArticleId that Load stores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvlaBex.Base.Platform;
namespace EvlaBex.Base.Models
{
    public class VMComments : AVM
    {
        public VMComments()
        {
            Comments = new VMComment[0];
        }

        public long ArticleId
        {
            get { return GetValue<long>(() => ArticleId); }
            private set { SetValue<long>(value, () => ArticleId); }
        }

        public string ErrorMessage
        {
            get { return GetValue<string>(() => ErrorMessage); }
            set { SetValue<string>(value, () => ErrorMessage); }
        }

        public VMComment[] Comments
        {
            get { return GetValue<VMComment[]>(() => Comments); }
            set
            {
                SetValue<VMComment[]>(value, () => Comments);
                // HasComments is derived from Comments, so its change is raised here.
                Notify(() => HasComments);
            }
        }

        public bool HasComments
        {
            get { return Comments != null && Comments.Length > 0; }
        }

        public bool IsAddingComment
        {
            get { return  GetValue<bool>(() => IsAddingComment); }
            private  set { SetValue<bool>(value, () => IsAddingComment); }
        }

        public void AddComment(string comment, long? parentId = null)
        {
            if (!API.IsLoggedIn)
            {
                Factory.UI.ShowMessage("You must be logged in to post. You can log in from the Application Bar below.");
                return;
            }

            // Stays true until OnCommentAdded or the error callback clears it.
            IsAddingComment = true;
            API.AddComment(ArticleId, parentId, comment, OnCommentAdded, error =>
            {
                IsAddingComment = false;
                UI.ShowMessage("There was a problem adding a comment. If you are logged in, try logging out, then back in. ");
            });
        }

        public void Load(long articleId)
        {
            ArticleId = articleId;

            API.GetComments(ArticleId, result =>
            {
                if (result == null)
                {
                    this.OnLoadingCommentsError("Results was null");
                }
                else
                {
                    var comments = (from c in result.AllComments
                                    select c.Comment).ToList();
                    InitializeComments(comments);
                }
            },
                (Exception error) =>
                {
                    this.OnLoadingCommentsError(error.Message);
                });
        }

        private void OnCommentAdded(Comment comment)
        {
            this.IsAddingComment = false;

            var comments = new List<Comment>(from c in this.Comments select c.Comment);

            // Replies are cleared because InitializeComments appends each child to its parent's
            // Replies again; without this, every existing reply would be listed twice. Comments is
            // flat, so replies are already included in this list.
            foreach (var c in comments)
                c.Replies.Clear();

            comments.Add(comment);
            InitializeComments(comments);
        }

        private void InitializeComments(IList<Comment> list)
        {
            var dict = new Dictionary<long, Comment>();
            foreach (var l in list)
            {
                // Indexed by Id; if an Id appears twice, the later comment becomes the lookup
                // target.
                dict[l.Id] = l;
            }

            var noParent = new List<Comment>();

            foreach (var l in list)
            {
                if (l.ParentId.HasValue)
                {
                    if (dict.ContainsKey(l.ParentId.Value))
                    {
                        dict[l.ParentId.Value].Replies.Add(l);
                        l.Parent = dict[l.ParentId.Value];
                        continue;
                    }
                }
                // A comment without a ParentId, or whose parent is not in the list, becomes a
                // top-level entry.
                noParent.Add(l);
            }

            var allComments = new List<VMComment>();

            // Roots come in CreatedOn order, each followed depth-first by its replies, also in
            // CreatedOn order. For example, roots A (10:00) and B (9:00), with A having reply A1,
            // give [B, A, A1].
            foreach (var p in noParent.OrderBy(rc => rc.CreatedOn))
            {
                var vmc = new VMComment(this.ArticleId, p);
                allComments.Add(vmc);
                AddChildren(allComments, vmc);
            }

            this.Comments = allComments.ToArray();
        }

        private void AddChildren(List<VMComment> allReplies, VMComment parent)
        {
            foreach (var child in parent.Replies.OrderBy(r => r.CreatedOn))
            {
                allReplies.Add(child);
                AddChildren(allReplies, child);
            }
        }

        /// <summary>
        /// Leaves Comments unchanged; the message is stored for binding and also shown.
        /// </summary>
        private void OnLoadingCommentsError(string message)
        {
            this.ErrorMessage = message;
            UI.ShowMessage(message);
        }
    }
}
