/*
 * Holds one shared blog API client and wraps its calls. Each method first copies Url into
 * BlogApi.Url, so both must be set beforehand, and turns failures into fallback values instead of
 * throwing.
 */
using System;
using System.ComponentModel;
using BlogWriter.Plugin.BlogAPI.MetaWeblogAPI;

namespace BlogWriter.Core.Blog
{
    public class ServiceClient
	{
		private static ServiceClient mServiceClient;
		 /// <summary>
		 /// Lazily creates the single instance on the first call; later calls return the same
		 /// object.
		 /// </summary>
		 public static ServiceClient Get()
		{
			if (mServiceClient == null)
			{
				mServiceClient = new ServiceClient();
			}
			return mServiceClient;
		}

		 private string mUrl;
		 public string Url
		{
			get { return mUrl; }
			set { mUrl = value; }
		}

		 private IBlogAPI mBlogApi;
		 public IBlogAPI BlogApi
		{
			 get { return mBlogApi; }
			 set { mBlogApi = value; }
		}

		 public string NewPost(string proxytype, string blogid, string username, string password, Post post, bool publish, string strPath, BackgroundWorker worker, DoWorkEventArgs e)
		{
			// This line is outside the try, so an unset BlogApi throws to the caller.
			BlogApi.Url = Url;
			try
			{
				post.description = MediaHandler.Handle(proxytype,blogid, username, password, post.description, strPath, worker, e);
				return BlogApi.NewPost(blogid, username, password, post, publish);
			}
			catch (Exception e1)
			{
				// Errors come back as the exception message through the same string return as a
				// successful post result.
				return e1.Message;
			}
		}

		 public BlogInfo getUsersBlogs(string appKey, string username, string password)
		{
			BlogApi.Url = Url;
			try
			{
				BlogInfo[] infoList = BlogApi.GetUsersBlogs(appKey, username, password);
				// An empty array throws here and is caught, yielding a blank BlogInfo.
				return infoList[0];
			}
			catch
			{
				return new BlogInfo();
			}
		}

         public BlogInfo getUsersBlogs163(string appKey, string username, string password)
         {
             BlogApi.Url = Url;
             try
             {
                 BlogInfo[] infoList = BlogApi.GetUsersBlogs163(appKey, username, password);
                 return infoList[0];
             }
             catch
             {
                 return new BlogInfo();
             }
         }

		 public CategoryInfo[] getCategories(string blogid, string username, string password)
		{
			BlogApi.Url = Url;
			try
			{
				return BlogApi.GetCategories(blogid, username, password);
			}
			catch
			{
				// Failure gives a one-element array holding the default value, not an empty array.
				return new CategoryInfo[1];
			}
		}
	}
}
