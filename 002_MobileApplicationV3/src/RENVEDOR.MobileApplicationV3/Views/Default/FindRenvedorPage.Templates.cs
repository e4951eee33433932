/*
 * Gives FindRenvedorPage small loader objects that build the views for its lists. Each loader
 * keeps a reference to the page and an array of parent values, and LoadDataTemplate calls one of
 * the page's factory methods. root must be set before LoadDataTemplate is called, or the call
 * throws NullReferenceException.
 */
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.Views.Default
{
    public partial class FindRenvedorPage
    {
        private sealed class CardListingTemplateLoader
        {
            internal object[] parentValues;
            internal FindRenvedorPage root;

            /// <summary>
            /// Makes a new view from the page's listing template on each call.
            /// </summary>
            internal object LoadDataTemplate() => root.CreateCampgroundListingTemplate().CreateContent();
        }

        private sealed class SearchAvailabilityCardTemplateLoader
        {
            internal object[] parentValues;
            internal FindRenvedorPage root;

            internal object LoadDataTemplate() => root.CreateSearchAvailabilityCardTemplate().CreateContent();
        }

        private sealed class RecentSearchTemplateLoader
        {
            internal object[] parentValues;
            internal FindRenvedorPage root;

            internal object LoadDataTemplate() => root.CreateRecentSearchTemplate().CreateContent();
        }

        private sealed class AutoSuggestTemplateLoader
        {
            internal object[] parentValues;
            internal FindRenvedorPage root;

            /// <summary>
            /// This loader returns the factory's view directly, with no DataTemplate to create
            /// content from.
            /// </summary>
            internal object LoadDataTemplate() => root.CreateSearchSuggestionView();
        }

        private sealed class CampgroundResultTemplateLoader
        {
            internal object[] parentValues;
            internal FindRenvedorPage root;

            /// <summary>
            /// Uses the same listing template as CardListingTemplateLoader, so the two lists render
            /// alike.
            /// </summary>
            internal object LoadDataTemplate() => root.CreateCampgroundListingTemplate().CreateContent();
        }
    }
}
