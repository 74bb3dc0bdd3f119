/*
 * Declares the shapes that Newtonsoft parses the web API's JSON into. Paged answers carry
 * CurrentPage, TotalPages and Entries, unpaged lists carry All, and comments arrive wrapped in
 * CommentItem. Entries held by a paged list implement IEntry through a long Id, while Brand,
 * Category and Forum use int ids.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace EvlaBex.Base
{
    /// <summary>
    /// Anything a paged list holds; entries with the same Id are the same entry.
    /// </summary>
    public interface IEntry
    {
        long Id { get; }
    }

    /// <summary>
    /// One page of a paged API call.
    /// </summary>
    public class APIResponse<T>
    {
        public int CurrentPage { get; set; }
        public int TotalPages { get; set; }
        public T[] Entries { get; set; }
    }

    /// <summary>
    /// An unpaged API list.
    /// </summary>
    public class APIList<T>
    {
        public T[] All { get; set; }
    }

    public class CommentsResponse
    {
        public CommentItem[] AllComments { get; set; }
    }

    public class CommentItem
    {
        public Comment Comment { get; set; }
    }

    public class Source
    {
        public string Name { get; set; }
        public string Url { get; set; }
    }

    public class ArticleEntry : IEntry
    {
        public long Id { get; set; }
        public string Title { get; set; }
        public string Url { get; set; }
        public string AuthorName { get; set; }
        public DateTime PublishedOn { get; set; }
        public string Body { get; set; }
        public string LargeImageUri { get; set; }
        /// <summary>
        /// Has no setter, so it is computed rather than parsed: true for any non-empty
        /// LargeImageUri, false for null or "".
        /// </summary>
        public bool HasPhoto { get { return !string.IsNullOrEmpty(LargeImageUri); } }
        public Source[] ViaList { get; set; }
        public Source[] SourceList { get; set; }

        /// <summary>
        /// Title is the text shown wherever the entry is turned into a string.
        /// </summary>
        public override string ToString()
        {
            return Title;
        }
    }

    public class Brand
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class Category
    {
        public int Id { get; set; }
        public string Title { get; set; }
    }

    public class Forum
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class Comment
    {
        public long Id { get; set; }
        public long? ParentId { get; set; }
        public string Title { get; set; }
        public string Body { get; set; }
        public string UserName { get; set; }
        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// Parent and Replies are not read from the JSON; they hold links between comments in
        /// memory.
        /// </summary>
        [JsonIgnore]
        public Comment Parent { get; set; }

        [JsonIgnore]
        public List<Comment> Replies { get; private set; }

        public Comment()
        {
            // Replies is never null after construction, and its private setter keeps it the same
            // list.
            Replies = new List<Comment>();
        }
    }

    public class Photo
    {
        public string Full { get; set; }
    }

    public class GalleryEntry : IEntry
    {
        public long Id { get; set; }
        public string Title { get; set; }
        public Photo[] Photos { get; set; }

        public override string ToString()
        {
            return Title;
        }
    }

    public class VideoEntry : IEntry
    {
        public long Id { get; set; }
        public string Title { get; set; }
        public string Url { get; set; }
        public string VideoUrl { get; set; }

        public override string ToString()
        {
            return Title;
        }
    }

    /// <summary>
    /// Does not implement IEntry; VMPodcast wraps each one so it can join a paged list.
    /// </summary>
    public class PodcastEntry
    {
        public long Id { get; set; }
        public string Title { get; set; }
        public string Author { get; set; }
        public DateTime PublishedOn { get; set; }
        public string Body { get; set; }
        public string Mp3Link { get; set; }
    }
}
