using EvlaBex.Base.Platform;

namespace EvlaBex.Base.Models
{
    /// <summary>
    /// The app's root view model: its sections and what the pages hand to each other.
    /// </summary>
    public class VMMain : AVM
    {
        public VMNews News { get; private set; }
        public VMForums Forums { get; private set; }
        public VMMedia Media { get; private set; }
        public VMCategories Categories { get; private set; }
        public VMBrands Brands { get; private set; }

        /// <summary>
        /// The category or brand whose articles the articles page shows.
        /// </summary>
        public VMEntries<ArticleEntry> Articles
        {
            get { return GetValue<VMEntries<ArticleEntry>>(() => Articles); }
            set { SetValue<VMEntries<ArticleEntry>>(value, () => Articles); }
        }

        public ArticleEntry ActiveArticle
        {
            get { return GetValue<ArticleEntry>(() => ActiveArticle); }
            set { SetValue<ArticleEntry>(value, () => ActiveArticle); }
        }

        public GalleryEntry ActiveGallery
        {
            get { return GetValue<GalleryEntry>(() => ActiveGallery); }
            set { SetValue<GalleryEntry>(value, () => ActiveGallery); }
        }

        /// <summary>
        /// What Pin to Start pins: the section or forum the current page shows.
        /// </summary>
        public IPinnable ActivePinnable
        {
            get { return GetValue<IPinnable>(() => ActivePinnable); }
            set { SetValue<IPinnable>(value, () => ActivePinnable); }
        }

        public VMMain(IAudioPlayer audioPlayer)
        {
            News = new VMNews();
            Forums = new VMForums();
            Media = new VMMedia(audioPlayer);
            Categories = new VMCategories();
            Brands = new VMBrands();
        }
    }
}
