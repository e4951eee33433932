/*
 * Maps blog post models to view models one for one, in list order, and gives every view model the
 * same campground alias and maximum photo width.
 */
using Renvedor.MobileApplicationV3.Models.Objects.Campgrounds;
using Renvedor.MobileApplicationV3.ViewModels.Campgrounds;
using System.Collections.Generic;

namespace Renvedor.MobileApplicationV3.Models.Factories.Campgrounds
{
    public static class BlogFactory
    {
        public static List<BlogPostViewModel> Construct(List<BlogPost> blogPosts, string campgroundAlias, int maxPhotoWidth)
        {
            var viewModels = new List<BlogPostViewModel>();
            // A null or empty list yields an empty list rather than null.
            if (blogPosts?.Count > 0)
            {
                int cnt = 0;
                foreach (var blog in blogPosts)
                {
                    BlogPostViewModel viewModel = new BlogPostViewModel();
                    // ID is the zero-based position in the input list, not an identifier from the
                    // post, so it changes whenever the list order does.
                    viewModel.ID = cnt;
                    viewModel.Photo = blog.Photo;
                    viewModel.DateAdded = blog.DateAdded;
                    viewModel.DatePublished = blog.DatePublished;
                    viewModel.Description = blog.Description;
                    viewModel.Documents = blog.Documents;
                    viewModel.TitleOverride = blog.TitleOverride;
                    viewModel.MetaDescriptionOverride = blog.MetaDescriptionOverride;
                    viewModel.Title = blog.Title;
                    viewModel.Slug = blog.Slug;
                    viewModel.UseDatePublishedForSorting = blog.UseDatePublishedForSorting;
                    viewModel.MaxPhotoWidth = maxPhotoWidth;
                    viewModel.CampgroundAlias = campgroundAlias;
                    viewModels.Add(viewModel);
                    cnt++;
                }
            }
            return viewModels;
        }
    }
}
