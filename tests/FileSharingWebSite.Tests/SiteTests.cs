/*
 * HTTP tests against one running Site, which IClassFixture shares across every test in the class.
 * Before each test, one visible and one dot-prefixed file are written into the shared folder. The
 * tests cover the entry redirects for desktop and mobile user agents, page texts, the tree
 * listing, downloading through a tree postback, tree callbacks on paths outside the shared folder,
 * uploads within and over the 1 MB limit, and a second site started with uploads disabled.
 */
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace FileSharingWebSite.Tests
{
    public class SiteTests : IClassFixture<Site>
    {
        /// <summary>
        /// The tree control's posted name, used as event target and callback id.
        /// </summary>
        const string Tree = "ctl00$ContentPlaceHolder1$TreeView1";
        readonly Site site;

        public SiteTests(Site site)
        {
            this.site = site;
            // Rewritten for every test, since xunit builds a new class instance each time.
            File.WriteAllText(Path.Combine(site.Shared, "visible.txt"), "shared content");
            File.WriteAllText(Path.Combine(site.Shared, ".hidden.txt"), "hidden");
        }

        [Fact]
        public void Entry_DesktopIsCheckedForScriptThenGetsTheTree()
        {
            string first = site.Get("");
            // The desktop entry page sends the browser on with JScript=1 added, and a query string
            // that is already there is kept.
            Assert.Contains("SharedFiles.aspx?JScript=1';", first);
            Assert.Contains("visible.txt", site.Get("SharedFiles.aspx?JScript=1"));
            Assert.Contains("SharedFiles.aspx?a=1&JScript=1';", site.Get("SharedFiles.aspx?a=1"));
            Assert.Contains("visible.txt", site.Get("SharedFiles.aspx?a=1&JScript=1"));
        }

        [Fact]
        public void Entry_MobileGetsDefaultMobileWithSsid()
        {
            string html = site.Get("SharedFiles.aspx", Site.Mobile);
            // A mobile agent gets the DefaultMobile form.
            Assert.Contains("action=\"/DefaultMobile.aspx\"", html);
            Assert.Contains("Welcome to \"" + Site.Ssid + "\"", html);
        }

        [Fact]
        public void Pages_ShowWelcomeWithSsidAndTheirText()
        {
            Assert.Contains("Welcome to \"" + Site.Ssid + "\"", site.Get("SharedFilesTreeView.aspx"));
            Assert.Contains("No shared folders", site.Get("NoSharedFolders.aspx"));
            Assert.Contains("Access denied", site.Get("SharedFoldersDisabled.aspx"));
            Assert.Contains("Shared Files</h1>", site.Get("DefaultView.aspx"));
        }

        [Fact]
        public void Tree_ListsFilesAndSkipsHiddenOnes()
        {
            string html = site.Get("SharedFilesTreeView.aspx");
            Assert.Contains("/>visible.txt</a>", html);
            Assert.DoesNotContain(".hidden.txt", html);
        }

        [Fact]
        public void Tree_SelectingAFileDownloadsIt()
        {
            string html = site.Get("SharedFilesTreeView.aspx");
            var fields = Site.Fields(html);
            fields["__EVENTTARGET"] = Tree;
            // Takes the sel|... argument from the postback script of the link for visible.txt,
            // whose quotes the page encodes as &#39;.
            fields["__EVENTARGUMENT"] = Regex.Match(html, "&#39;(sel\\|[0-9_]+)&#39;\\)\"> <img[^>]*/>visible.txt</a>").Groups[1].Value;
            var response = site.Post("SharedFilesTreeView.aspx", fields);
            // Header values are joined in case the header comes as several values.
            Assert.Equal("attachment; filename=visible.txt", string.Join("", response.Content.Headers.GetValues("Content-Disposition")));
            Assert.Equal("shared content", Site.Text(response));
        }

        [Fact]
        public void Tree_ExpandingAPathOutsideTheSharedFolderListsNothing()
        {
            string outside = Path.Combine(site.Root, "outside");
            Directory.CreateDirectory(outside);
            File.WriteAllText(Path.Combine(outside, "secret.txt"), "secret");
            var fields = Site.Fields(site.Get("SharedFilesTreeView.aspx"));
            fields["__CALLBACKID"] = Tree;
            // The callback asks to expand a path that leaves the shared folder through a ".."
            // segment.
            fields["__CALLBACKPARAM"] = "0|" + site.Shared + "\\..\\outside|||";
            string body = Site.Text(site.Post("SharedFilesTreeView.aspx", fields));
            Assert.DoesNotContain("secret.txt", body);

            // The same request format for the shared folder itself lists its files, so the empty
            // result above isn't just a malformed request.
            fields["__CALLBACKPARAM"] = "0|" + site.Shared + "|||";
            Assert.Contains("visible.txt", Site.Text(site.Post("SharedFilesTreeView.aspx", fields)));
        }

        [Fact]
        public void Upload_WritesTheFile()
        {
            string html = site.Upload("UploadPage.aspx", "small.bin", 1000);
            Assert.Contains("Upload Result: Success", html);
            Assert.Equal(1000, new FileInfo(Path.Combine(site.Uploads, "small.bin")).Length);
        }

        [Fact]
        public void Upload_OverTheLimitIsRefused()
        {
            // One byte over 1 MB (1,048,577 bytes), the limit set by the fixture.
            string html = site.Upload("UploadPage.aspx", "big.bin", 1024 * 1024 + 1);
            Assert.Contains("Upload Result: Failure", html);
            Assert.Contains("Exceeded Maximum size allowed.", html);
            Assert.False(File.Exists(Path.Combine(site.Uploads, "big.bin")));
        }

        [Fact]
        public void UploadMobile_WritesTheFile()
        {
            string html = site.Upload("UploadPage.aspx", "mobile.bin", 10, Site.Mobile);
            Assert.Contains("Upload Succeeded", html);
            Assert.True(File.Exists(Path.Combine(site.Uploads, "mobile.bin")));
        }

        [Fact]
        public void Upload_DisabledShowsTheDisabledPageAndSavesNoPostedFile()
        {
            // A second site with uploads disabled; using stops its process and deletes its folder
            // at the end.
            using (var disabled = new Site("no"))
            {
                string html = disabled.Get("UploadPage.aspx");
                Assert.Contains("Upload disabled", html);
                Assert.DoesNotContain("type=\"file\"", html);
                // The form comes from the enabled site, so a file field is posted even though the
                // disabled page has none.
                Assert.Contains("Upload disabled", disabled.Upload("UploadPage.aspx", "posted.bin", 10, formFrom: site));
                Assert.Contains("Upload disabled", disabled.Upload("UploadPage.aspx", "mobile.bin", 10, Site.Mobile, site));
                // Nothing was written to the disabled site's upload folder by either post.
                Assert.Empty(Directory.GetFiles(disabled.Uploads));
            }
        }
    }
}
