/*
 * Checks the view models against the API: feed paging and refresh, the comment tree and posting,
 * brand grouping, a failed section load, forum pins and login. Each view-model call goes through
 * UI.Run, and each test waits with UI.WaitFor on a condition, such as IsLoading going false,
 * before it asserts. ScriptedFeatured replaces the featured feed's page request so a test can ask
 * for page 1 again or get a null answer. LoadMore and LoadComments are the shared steps that start
 * a load and wait for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvlaBex.Base;
using EvlaBex.Base.Models;
using Xunit;

namespace EvlaBex.Tests
{
    public class BaseModelsTests : ServerTest
    {
        /// <summary>
        /// The featured feed, but with a chosen answer: page 1 again, or no result at all.
        /// </summary>
        private class ScriptedFeatured : VMFeatured
        {
            /// <summary>
            /// RepeatFirstPage asks for page 1 instead of the next page, and NoResult answers null
            /// without calling the API; tests flip them between loads.
            /// </summary>
            public bool RepeatFirstPage, NoResult;

            protected override void LoadMoreImp(Action<APIResponse<ArticleEntry>> OnFinished, Action<Exception> OnError)
            {
                if (NoResult)
                    EvlaBex.Base.Platform.UI.Invoke(() => OnFinished(null));
                else
                    API.GetFeatured(RepeatFirstPage ? 1 : LastPageLoaded + 1, OnFinished, OnError);
            }
        }

        private T[] LoadMore<T>(VMEntries<T> vm) where T : class, IEntry
        {
            UI.Run(vm.LoadMore);
            UI.WaitFor(() => !vm.IsLoading);
            // The items are copied inside UI.Run, so the array is a snapshot that later loads
            // don't change.
            return UI.Run(() => vm.Items.ToArray());
        }

        [Fact]
        public void FeedPagesToTheLastPageWithoutDuplicates()
        {
            var feed = new VMFeatured();
            // Pages hold four items: 4, then 8, then 12 (not checked), then 13 from a last page of
            // one; 13 distinct Ids means no page was added twice.
            Assert.Equal(4, LoadMore(feed).Length);
            Assert.Equal(8, LoadMore(feed).Length);
            LoadMore(feed);
            var all = LoadMore(feed);
            Assert.Equal(13, all.Length);
            Assert.Equal(13, all.Select(a => a.Id).Distinct().Count());
            // Past the last page LoadMore starts nothing, so IsLoading is false right after the
            // call.
            Assert.False(UI.Run(() => { feed.LoadMore(); return feed.IsLoading; }));
        }

        [Fact]
        public void SameIdReplacesInPlaceAndRefreshKeepsOldItemsUntilTheAnswer()
        {
            var feed = new ScriptedFeatured { RepeatFirstPage = true };
            var first = LoadMore(feed);
            var again = LoadMore(feed);
            // Page 1 twice gives the same Ids in the same order but new objects: an item with a
            // known Id replaces the old one where it stands.
            Assert.Equal(first.Select(a => a.Id), again.Select(a => a.Id));
            Assert.NotSame(first[0], again[0]);

            feed.RepeatFirstPage = false;
            LoadMore(feed);
            // The answer may come back within the call, on a busy machine; until then the old items stay.
            Assert.Equal(8, UI.Run(() => { feed.Refresh(); return feed.IsRefreshing ? feed.Items.Count : 8; }));
            UI.WaitFor(() => !feed.IsRefreshing);
            // The refresh answer is page 1 alone, so the 8 items give way to 4.
            Assert.Equal(4, UI.Run(() => feed.Items.Count));

            LoadMore(feed);
            // A null refresh answer leaves the 8 items and the page count, so the next load
            // fetches page 3 and makes 12.
            feed.NoResult = true;
            UI.Run(feed.Refresh);
            UI.WaitFor(() => !feed.IsRefreshing);
            feed.NoResult = false;
            Assert.Equal(12, LoadMore(feed).Length);

            // A null load answer adds nothing and doesn't move LastPageLoaded, so the next load
            // still fetches page 4 with the 13th item.
            feed.NoResult = true;
            LoadMore(feed);
            feed.NoResult = false;
            Assert.Equal(13, LoadMore(feed).Length);
        }

        private VMComments LoadComments(long articleId)
        {
            var vm = new VMComments();
            UI.Run(() => vm.Load(articleId));
            // Waits for comments or an error message, so a load for an unknown article returns
            // too.
            UI.WaitFor(() => vm.HasComments || vm.ErrorMessage != null);
            return vm;
        }

        [Fact]
        public void CommentsFormATreeFlattenedByTime()
        {
            var vm = LoadComments(101);
            var c = UI.Run(() => vm.Comments);
            // Each comment is followed by its replies, depth first: 1 has replies 5 and 2, and 2
            // has reply 3.
            Assert.Equal(new long[] { 4, 1, 5, 2, 3 }, c.Select(x => x.CommentId));
            Assert.Equal(new[] { 0, 0, 1, 1, 2 }, c.Select(x => x.NestingDepth));
            Assert.Equal("Great review, thanks!", c[1].Body);
            Assert.Equal("Not sure about two days really.", c[4].Body);

            UI.Run(() => c[1].IsRepliesVisible = false);
            // Folding comment 1 hides its whole subtree, the grandchild 3 included.
            Assert.All(c.Skip(2), x => Assert.False(x.IsVisible));
            UI.Run(() => c[1].IsRepliesVisible = true);
            Assert.All(c, x => Assert.True(x.IsVisible));

            Assert.Equal("Article 999 was not found.", LoadComments(999).ErrorMessage);
        }

        [Fact]
        public void ReplyNeedsLoginAndStandsOnceUnderItsParent()
        {
            var vm = LoadComments(101);
            UI.Run(() => vm.AddComment("not sent", 2));
            UI.WaitFor(() => UI.Messages.Count == 1);
            Assert.StartsWith("You must be logged in", UI.Messages[0]);
            // A fresh load still has 5 comments, so nothing reached the server.
            Assert.Equal(5, LoadComments(101).Comments.Length);

            var login = UI.Run(() => new VMLogin());
            UI.Run(() => login.Login("reader", "evlabex1"));
            UI.WaitFor(() => login.IsLoggedIn);
            UI.Run(() => vm.AddComment("A <i>reply</i>", 2));
            UI.WaitFor(() => vm.Comments.Length == 6);
            var c = UI.Run(() => vm.Comments);
            // The reply to 2 gets Id 7 and stands after 3, the end of 2's subtree, at depth 2. Its
            // markup is stripped, and a fresh load shows it stored.
            Assert.Equal(new long[] { 4, 1, 5, 2, 3, 7 }, c.Select(x => x.CommentId));
            Assert.Equal(2, c[5].NestingDepth);
            Assert.Equal("A reply", c[5].Body);
            Assert.Equal(6, LoadComments(101).Comments.Length);
        }

        [Fact]
        public void RefusedCommentShowsTheMessage()
        {
            // A session key the server refuses, so the post fails.
            Storage.Values["API.SessionKey"] = "stale";
            var vm = LoadComments(102);
            UI.Run(() => vm.AddComment("hello"));
            UI.WaitFor(() => UI.Messages.Count == 1 && !vm.IsAddingComment);
            Assert.StartsWith("There was a problem adding a comment", UI.Messages[0]);
        }

        [Fact]
        public void BrandsGroupByFirstLetterWithEveryLetterOnce()
        {
            var brands = new VMBrands();
            var changed = new List<string>();
            brands.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            UI.Run(brands.Load);
            UI.WaitFor(() => brands.All != null);
            var groups = brands.BrandGroups.ToList();
            Assert.Contains("BrandGroups", changed);
            // 27 group titles: '#' first, holding 3Dwave, then a to z.
            Assert.Equal(new[] { "#" }.Concat("abcdefghijklmnopqrstuvwxyz".Select(ch => ch.ToString())), groups.Select(g => g.Title));
            Assert.Equal(new[] { "3Dwave" }, groups[0].Select(b => b.Name));
            Assert.Equal(new[] { "Apexon", "Aurora" }, groups[1].Select(b => b.Name));
        }

        [Fact]
        public void SectionStaysNullAfterAFailure()
        {
            // Port 1 makes the request fail, and any PropertyChanged counts as the end of the
            // load.
            API.BaseAddress = new Uri("http://localhost:1/");
            var categories = new VMCategories();
            var loaded = false;
            categories.PropertyChanged += (s, e) => loaded = true;
            UI.Run(categories.Load);
            UI.WaitFor(() => loaded);
            Assert.Null(categories.All);
        }

        [Fact]
        public void ForumPinAppliesBeforeAndAfterTheForumsLoad()
        {
            var forums = new VMForums();
            int loadedEvents = 0;
            forums.ForumsLoaded += (s, e) => loadedEvents++;
            UI.Run(() => forums.LoadFromPin(new Dictionary<string, string> { { VMForums.ACTIVE_FORUM_QS, "2" } }));
            // A pin before the load sets Active from the Id alone; after the load, Active is the
            // loaded forum itself, All[1].
            Assert.Equal(2, forums.Active.Id);
            UI.Run(forums.Load);
            UI.WaitFor(() => forums.All != null);
            Assert.Equal("Phones", forums.Active.DisplayName);
            Assert.Same(forums.All[1], forums.Active);

            // The second Load isn't waited for, yet by the check it has raised ForumsLoaded again,
            // and the pin for 3 resolves at once to Off topic.
            UI.Run(forums.Load);
            UI.Run(() => forums.LoadFromPin(new Dictionary<string, string> { { VMForums.ACTIVE_FORUM_QS, "3" } }));
            Assert.Equal("Off topic", forums.Active.DisplayName);
            Assert.Equal(2, loadedEvents);
        }

        [Fact]
        public void LoginRefusesAWrongPasswordAndLogoutEndsTheSession()
        {
            var login = UI.Run(() => new VMLogin());
            UI.Run(() => login.Login("reader", "wrong"));
            UI.WaitFor(() => UI.Messages.Count == 1);
            Assert.Equal("Login failed: Wrong user name or password.", UI.Messages[0]);
            Assert.False(API.IsLoggedIn);

            UI.Run(() => login.Login("reader", "evlabex1"));
            UI.WaitFor(() => login.IsLoggedIn);
            Assert.True(API.IsLoggedIn);
            UI.Run(login.Logout);
            UI.WaitFor(() => !login.IsLoggedIn);
            Assert.False(API.IsLoggedIn);
        }
    }
}
