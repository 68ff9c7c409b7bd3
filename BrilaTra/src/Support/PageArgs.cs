/*
 * Extends the base page arguments with ids, a devotion list position, a list-changed flag, a
 * filter and a selected bookmark.
 */
using SilentiumApps.Xamarin.Base.Base;
using BrilaTra.Models;

namespace BrilaTra.Support
{
    public class PageArgs : BasePageArgs
    {
        public int Id { get; set; }

        public int InternalId { get; set; }

        public string DevotionId { get; set; }

        public int DevotionPositionList { get; set; }

        public bool DevotionsListChanged { get; set; }

        /// <summary>
        /// Starts as an empty string, so Filter is never null unless a caller assigns null.
        /// </summary>
        public string Filter { get; set; } = string.Empty;

        public BookmarkModel SelectedBookmark { get; set; }
    }
}
