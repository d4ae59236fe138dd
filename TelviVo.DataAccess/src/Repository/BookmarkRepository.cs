/*
 * Keeps a user's bookmarks in step between the company server and the local SQL store. Reads
 * prefer the server when connected and write its list back locally on a background task. They fall
 * back to local rows when offline, failing or empty. Offline edits are recorded locally through
 * DoSync and IsDeleted, and SynchronizeBookmarks later pushes deletions and uploads through the
 * inherited Add and Delete. A BookmarkId of 0 marks a bookmark that has no server id yet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TelviVo.DataAccess.Interfaces;
using TelviVo.DataModel.Entities;
using TelviVo.DataModel.TransferObjects;


namespace TelviVo.DataAccess.Repository
{
    public class BookmarkRepository : Repository<Bookmark>, IBookmarkRepository
    {
        public void LoadUserBookmarks()
        {
            // The returned list is discarded and the call runs only for its background local save;
            // exceptions, including the offline one, reach the caller.
            GetAllUserBookmarks();
        }

        public List<ModuleContentHydratedDTO> GetBookmarkedModuleContentForModule(int moduleId)
        {
            // Stays empty if anything below throws, since the catch only logs.
            var results = new List<ModuleContentHydratedDTO>();

            List<Bookmark> bookmarks = new List<Bookmark>();

            try
            {
                if (UoW.Admins.ConnectedToNetwork())
                {
                    string urlString = SqlUoW.Sessions.CompanyURL + String.Format(Properties.Resources.GetUserBookmarksByModuleIdURL, moduleId);
                    // Result blocks until the response arrives.
                    var response = GetClient().GetAsync(urlString).Result;
                    if (response.IsSuccessStatusCode)
                    {
                        if (response.Content != null)
                        {
                            string json = response.Content.ReadAsStringAsync().Result;
                            var v = JsonConvert.DeserializeObject<BookmarkResults>(json);
                            bookmarks = v.value;

                            // The local save is not awaited, so this method returns before the
                            // local store reflects the server list.
                            Task.Run(() =>
                            {
                                // With a module id above 0, local bookmarks of that module missing
                                // from the server list are removed.
                                SaveBookmarks(bookmarks, moduleId);
                            });
                        }
                    }
                }
                else
                {
                    // Offline, local rows are mapped to Bookmark objects carrying only these four
                    // fields.
                    bookmarks = SqlUoW.Bookmarks.GetBookmarksForUserByModuleId(moduleId).Select(x =>
                        new Bookmark
                        {
                            BookmarkGroupId = x.BookmarkGroupId,
                            BookmarkId = x.BookmarkId,
                            ModuleContentId = x.ModuleContentId,
                            UserGroupId = x.UserGroupId
                        }).ToList();
                }

                // Module content is fetched for the bookmarks from either source; a non-success
                // reply leaves the list empty, so no content is returned.
                results = UoW.ModuleContents.GetModuleContents(bookmarks.Select(b => b.ModuleContentId).ToList());
            }
            catch (Exception ex)
            {
                UoW.Logs.LogMessage(new LogDTO
                {
                    Message = "Exception in BookmarkRepository:GetUserBookmarksForModule method.",
                    Ex = ex
                });
            }

            return results;
        }

        /// <summary>
        /// The result comes from the server when possible, otherwise from local rows.
        /// </summary>
        public List<Bookmark> GetUserBookmarks()
        {
            // Always get from network and overwrite local
            List<Bookmark> bookmarks;
            // Any failure, including the offline exception from GetAllUserBookmarks, becomes an
            // empty list.
            try
            {
                bookmarks = GetAllUserBookmarks();
            }
            catch
            {
                bookmarks = new List<Bookmark>();
            }
            // An empty server list also falls back to local rows, so a user with no server
            // bookmarks still gets whatever is stored locally.
            if (bookmarks.Count == 0)
            {
                bookmarks = SqlUoW.Bookmarks.GetBookmarksForUser().Select(x =>
                    new Bookmark
                    {
                        BookmarkGroupId = x.BookmarkGroupId,
                        BookmarkId = x.BookmarkId,
                        ModuleContentId = x.ModuleContentId,
                        UserGroupId = x.UserGroupId
                    }).ToList();
            }
            return bookmarks;
        }

        public void SynchronizeBookmarks()
        {
            // Deletions are pushed before uploads.
            var bookmarksToDelete = SqlUoW.Bookmarks.GetBookmarksToDelete();

            foreach (var b in bookmarksToDelete)
            {
                // An id of 0 never reached the server, so only the local rows are removed.
                if (b.BookmarkId > 0)
                {
                    Delete(b.BookmarkId);
                }

                // Both the local bookmark and its module content row are removed.
                SqlUoW.Bookmarks.DeleteBookmarkByModuleContentId(b.ModuleContentId);
                // Delete By Module Content
                SqlUoW.ModuleContents.DeleteModuleContent(b.ModuleContentId);
            }

            var bookmarksToUpload = SqlUoW.Bookmarks.GetBookmarksToUpload();
            foreach (var b in bookmarksToUpload)
            {
                // Asking the server first reuses an existing server bookmark for the same content
                // instead of adding a second one.
                int bid = GetBookmarkByModuleContentId(b.ModuleContentId);
                if (bid > 0)
                {
                    b.BookmarkId = bid;
                }
                else
                {
                    // The value Add returns is kept as the bookmark's server id.
                    b.BookmarkId = Add(new Bookmark
                    {
                        ModuleContentId = b.ModuleContentId,
                        UserGroupId = b.UserGroupId
                    });
                }

                // Clearing DoSync and saving keeps this row from being uploaded again on the next
                // sync.
                b.DoSync = false;
                SqlUoW.Bookmarks.Update(b);
            }
        }

        public int AddBookmark(Bookmark bookmark)
        {
            try
            {
                // Offline, BookmarkId keeps the value it came with; if that is 0, the local row
                // below is flagged for upload.
                if (UoW.Admins.ConnectedToNetwork())
                {
                    bookmark.BookmarkId = Add(bookmark);
                }

                var localBookmark = SqlUoW.Bookmarks.GetBookmarkByModuleContentId(bookmark.ModuleContentId);

                if (localBookmark != null)
                {
                    localBookmark.IsDeleted = false;
                    // This uses the local row's id, not the one from Add. For example, a revived
                    // row with id 0 gets DoSync true, and one with id 42 gets false.
                    localBookmark.DoSync = localBookmark.BookmarkId == 0;
                    SqlUoW.Bookmarks.Update(localBookmark);
                }
                else
                {
                    SqlUoW.Bookmarks.Add(new SQLiteAccess.Tables.Bookmark
                    {
                        BookmarkGroupId = bookmark.BookmarkGroupId,
                        BookmarkId = bookmark.BookmarkId,
                        CompanyId = SqlUoW.Sessions.CompanyId,
                        DoSync = bookmark.BookmarkId == 0,
                        ModuleContentId = bookmark.ModuleContentId,
                        UserGroupId = SqlUoW.Sessions.UserGroupId.Value
                    });
                }

                // The bookmarked content's attributes are loaded into local search data for its
                // module.
                var mc = UoW.ModuleContents.GetModuleContents(new List<int>(new[] { bookmark.ModuleContentId })).FirstOrDefault();
                if (mc != null)
                {
                    SqlUoW.ModuleAttributeSearchs.LoadSearchAttributes(mc.ModuleAttributeContents.ToList(), mc.ModuleId);
                }
            }
            catch
            {
                // ignored
            }
            // Errors are ignored; the caller gets the id from Add, or whatever the bookmark
            // already held.
            return bookmark.BookmarkId;
        }

        public void DeleteBookmark(SQLiteAccess.Tables.Bookmark bookmark)
        {
            // Online, the bookmark is removed remotely and locally at once.
            if (UoW.Admins.ConnectedToNetwork())
            {
                Delete(bookmark.BookmarkId);
                SqlUoW.Bookmarks.DeleteBookmarkByModuleContentId(bookmark.ModuleContentId);
            }
            else
            {
                // Offline, the row is kept but flagged as deleted and unsynced for a later sync to
                // act on.
                bookmark.IsDeleted = true;
                bookmark.DoSync = true;
                SqlUoW.Bookmarks.Update(bookmark);
            }
        }

        #region private methods

        /// <summary>
        /// Returns 0 when nothing matches or on any logged failure. It does not check the network
        /// itself.
        /// </summary>
        private int GetBookmarkByModuleContentId(int moduleContentId)
        {
            int bookmarkId = 0;
            try
            {
                string urlString = SqlUoW.Sessions.CompanyURL +
                                   String.Format(Properties.Resources.GetBookmarkByModuleContentId, moduleContentId);
                var response = GetClient().GetAsync(urlString).Result;
                if (response.IsSuccessStatusCode && response.Content != null)
                {
                    string json = response.Content.ReadAsStringAsync().Result;
                    var results = JsonConvert.DeserializeObject<BookmarkByModuleContentIdResult>(json);
                    // Only the first match is used.
                    var result = results.value.FirstOrDefault();
                    bookmarkId = result?.BookmarkId ?? 0;
                }
            }
            catch (Exception ex)
            {
                UoW.Logs.LogMessage(new LogDTO
                {
                    Message = "Exception in Bookmark Repository: GetBookmarkByModuleContentId.",
                    Ex = ex
                });
            }
            return bookmarkId;
        }

        /// <summary>
        /// A moduleId of 0 means the list covers all of the user's bookmarks.
        /// </summary>
        private void SaveBookmarks(List<Bookmark> bookmarks, int moduleId = 0)
        {
            // New rows are added first, then rows whose BookmarkId is not in the list are pruned,
            // either within the module or across the user.
            SqlUoW.Bookmarks.AddBookmarks(bookmarks);

            if (moduleId > 0)
            {
                SqlUoW.Bookmarks.DeleteBookmarksForModuleNotInList(bookmarks.Select(x => x.BookmarkId).ToList(), moduleId);
            }
            else
            {
                // delete all user bookmarks if not in list
                SqlUoW.Bookmarks.DeleteBookmarksNotInList(bookmarks.Select(x => x.BookmarkId).ToList());
            }
        }

        private List<Bookmark> GetAllUserBookmarks()
        {
            List<Bookmark> bookmarks = new List<Bookmark>();
            try
            {
                if (UoW.Admins.ConnectedToNetwork())
                {
                    var urlString = SqlUoW.Sessions.CompanyURL + String.Format(Properties.Resources.GetUserBookmarks);
                    var response = GetClient().GetAsync(urlString).Result;
                    if (response.IsSuccessStatusCode)
                    {
                        if (response.Content != null)
                        {
                            string json = response.Content.ReadAsStringAsync().Result;
                            var results = JsonConvert.DeserializeObject<BookmarkResults>(json);
                            bookmarks = results.value;

                            // Passing 0 prunes every local bookmark missing from the server list.
                            Task.Run(() =>
                            {
                                SaveBookmarks(bookmarks, 0);
                            });
                        }
                    }
                }
                else
                {
                    // This throw is caught below, logged and rethrown like any other failure.
                    throw new Exception("No Network Connection");
                }
            }
            catch (Exception ex)
            {
                UoW.Logs.LogMessage(new LogDTO
                {
                    Message = "Exception in BookmarkRepository:GetUserBookmarksFromServer method.",
                    Ex = ex
                });
                throw;
            }

            return bookmarks;
        }
        #endregion
    }
}
