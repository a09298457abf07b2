using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using DalnoVel;
using Xunit;

namespace Tests
{
    /// <summary>L1: each API call reaches the service stand-in with its parameters and the answer is parsed.</summary>
    public class ApiTests
    {
        static string[] Names(ContentListInfo l)
        {
            return l.lItems.Select(i => i.CataName).Concat(l.cItems.Select(i => i.Title)).ToArray();
        }

        [Fact]
        public void ZIDListCacheRules()
        {
            API api = TestEnv.Connect();
            string cache = Path.Combine(TestEnv.Dir, "zidlist-test.xml");
            // Removes any cache left from an earlier run so that the first call has to ask the
            // service. File.Delete does not throw when the file is absent.
            File.Delete(cache);
            api.CacheFile = cache;
            Assert.Equal(new[] { "新闻", "黄页", "阅读", "帮助", "体育" }, api.ReturnZIDList(0, 0).zidLists.Select(z => z.ZName));
            Assert.Equal("0", Registry.ReadCorpIDStr());
            // Rewriting the cached text shows that the next call reads the cache file and not the
            // service.
            File.WriteAllText(cache, File.ReadAllText(cache).Replace("体育", "缓存"));
            Assert.Equal("缓存", api.ReturnZIDList(0, 0).zidLists[4].ZName);
            // Backdating the file by six minutes makes the cache stale, so the service's own "体育"
            // comes back.
            File.SetLastWriteTime(cache, DateTime.Now.AddMinutes(-6));
            Assert.Equal("体育", api.ReturnZIDList(0, 0).zidLists[4].ZName);

            // The test expects that after the corp ID changes, the list is still served but the
            // cache file is deleted and CacheFile is emptied.
            Registry.WriteCorpIDStr("9");
            Assert.Equal(5, api.ReturnZIDList(0, 0).zidLists.Count);
            Assert.False(File.Exists(cache));
            Assert.Equal("", api.CacheFile);
        }

        [Fact]
        public void AllChannelsArePagedWithTheUsersSelection()
        {
            // A guest asking for every channel (GetAll=1) is refused by ZIDList before any paging.
            Assert.Equal("请先登录", TestEnv.Connect().ReturnZIDList(1).statusInfo.ReturnCode);
            API api = TestEnv.Connect("demo", "1234");
            ZIDListInfo first = api.ReturnZIDList(1);
            Assert.Equal(8, first.zidLists.Count);
            Assert.Equal(2, first.pageInfo.TotalPages);
            Assert.Equal(new[] { true, true, true, true, true, false, false, false }, first.zidLists.Select(z => z.IsSelected));
            api.CurrentPage = 2;
            Assert.Equal(new[] { 9, 10 }, api.ReturnZIDList(1).zidLists.Select(z => z.ZID));

            // The second add of channel 6 fails because Subscribe rejects an add for a channel
            // already held. The delete that follows restores demo's channels for the other tests.
            Assert.True(api.ReturnZIDAdd(6, 0, 6).Status);
            Assert.Contains(6, api.ReturnZIDList(0, 0).zidLists.Select(z => z.ZID));
            Assert.Equal("您已订阅“财经”", api.ReturnZIDAdd(6, 0, 6).ReturnCode);
            Assert.Equal("已删除：财经", api.ReturnZIDDelete(6).ReturnCode);
            Assert.False(TestEnv.Connect().ReturnZIDDelete(1).Status);
        }

        [Fact]
        public void ContentListsFollowCategoryPageAndSearchFields()
        {
            API api = TestEnv.Connect();
            // A blank CataID falls back to the category bound to the "news" action. Its
            // subcategories become LItems and the search ActionItem is added only at this top
            // level.
            ContentListInfo root = api.ReturnContentList(1, "news", "", 1);
            Assert.Equal(new[] { "国内", "国际", "专题", "我的收藏", "暂无内容" }, Names(root));
            Assert.Equal("&CataID=11", root.lItems[0].ActionParam);
            Assert.Equal("3", root.actionItems[0].ActionType);
            Assert.False(root.HasBack);

            ContentListInfo home = api.ReturnContentList(1, "news", "&CataID=11&SourceID=", 1);
            // One subcategory and four items fill a page of five. Nine rows give (9+5-1)/5 = 2
            // pages, and page 2 holds the remaining three items.
            Assert.Equal(new[] { "北京新闻", "全国铁路客运量创新高", "天津港吞吐量增长", "上海举办国际进口博览会", "杭州西湖游客增多" }, Names(home));
            Assert.Equal(2, home.pageInfo.TotalPages);
            Assert.True(home.HasBack);
            // BackParam is blank here because this category's parent is the root category, which
            // is not itself inside a Cata.
            Assert.Equal("", home.BackParam);
            Assert.Equal(new[] { "阅读", "收藏", "下载", "原网页", "专题", "浏览" }, home.cItems[0].actionItems.Select(a => a.ActionName));
            Assert.True(home.cItems[0].actionItems[0].DefaultAction);
            Assert.Equal(3, api.ReturnContentList(1, "news", "&CataID=11", 2).cItems.Count);
            // Category 111 sits two levels down, so going back leads to its parent, category 11.
            Assert.Equal("&CataID=11", api.ReturnContentList(1, "news", "&CataID=111", 1).BackParam);
            // An empty category answers with its Comment, which Rows adds only when there are no
            // rows at all.
            Assert.Equal("这个栏目还没有内容，请稍后再来。", api.ReturnContentList(1, "news", "&CataID=15", 1).Comment);

            Assert.Equal("10", api.ReturnContentList(2, "yp", "", 1).cItems[0].ContentType);
            // The Chinese keyword is escaped for the query. The search keeps items whose title
            // contains it.
            Assert.Equal("北京今冬首场雪", api.ReturnContentList(1, "search", "&keyword=" + Uri.EscapeDataString("雪"), 1).cItems.Single().Title);
            // The city field filters on the item's city attribute, and sort=hot orders the matches
            // by Hits, highest first.
            Assert.Equal(new[] { "上海举办国际进口博览会", "上海新建三所学校" }, Names(api.ReturnContentList(1, "search", "&city=sh&sort=hot", 1)));
            // ZID 0 with a blank action asks for the latest items of the caller's channels.
            Assert.Equal("最新内容", api.ReturnContentList(0, "", "", 1).Title);
            Assert.False(api.ReturnContentList(1, "nothing", "", 1).statusInfo.Status);
        }

        [Fact]
        public void PagesFormsAndCatalogs()
        {
            API api = TestEnv.Connect();
            ContentInfo second = api.ReturnContentInfo(1, "read", "n1", false, 2, 0, "", 240);
            Assert.Equal("新华社", second.CorpSource);
            // Page 2 of n1 holds its own paragraph types. AddNav then appends a -2 separator, a -1
            // link to page 1 and a 0 text "[2]" for the current page.
            Assert.Equal(new[] { 0, 4, 5, 6, 7, -2, -1, 0 }, second.HtmlContentInfos.Select(i => i.TYPE));
            Assert.Equal(1, second.HtmlContentInfos[6].NAVID);
            Assert.Equal("今年全国铁路客运量创历史新高，\r\n比去年增长一成。", api.ReturnContentInfo(1, "read", "n1", false, 1, 0, "", 240).HtmlContentInfos[0].TXT);
            Assert.False(api.ReturnContentInfo(1, "read", "none", false, 1, 0, "", 240).statusInfo.Status);

            // The page URL keeps its unescaped "&x=1". HtmlShow takes everything between "u=" and
            // "&EncryptUserInfo=", so the whole URL comes back in URL.
            ContentInfo page = api.ReturnHtmlPageInfo(TestEnv.Service.BaseUrl + "/pages/welcome.html?user=a&x=1", 1, 0, false, "", "");
            Assert.Equal("欢迎", page.Title);
            // The page's relative link is resolved against the page's own address.
            Assert.Equal(TestEnv.Service.BaseUrl + "/pages/rail.html", page.HtmlContentInfos.Single(i => i.TYPE == 1).URL);
            Assert.Equal(TestEnv.Service.BaseUrl + "/pages/welcome.html?user=a&x=1", page.URL);
            // The address is either refused as not on this machine or fails to download; both give
            // a failed status.
            Assert.False(api.ReturnHtmlPageInfo("http://example.invalid/", 1, 0, false, "", "").statusInfo.Status);

            ApiFormInfo form = api.ReturnFormList(1, "search", "", "");
            Assert.Equal(new[] { "keyword", "region", "city", "sort", "tip" }, form.ApiFormShowList.Select(f => f.ID));
            Assert.Equal("city", form.ApiFormShowList[1].AttachCataID);
            Assert.Equal(2, form.ApiFormShowList[3].apiSelectItems.Count);
            // Options whose parent is "n" are kept, plus any option without a parent. With a blank
            // CataValue all four come back.
            Assert.Equal(new[] { "北京", "天津" }, api.ReturnCataLog(1, "search", "city", "n", "").Select(i => i.Text));
            Assert.Equal(4, api.ReturnCataLog(1, "search", "city", "", "").Count);
        }

        [Fact]
        public void ActionsChangeWhatLaterRequestsShow()
        {
            Assert.Equal("请先登录", TestEnv.Connect().ReturnActionResult(1, "fav", "n2", "", null).statusInfo.ReturnCode);
            API api = TestEnv.Connect("demo", "1234");
            Assert.Equal("已收藏：天津港吞吐量增长", api.ReturnActionResult(1, "fav", "n2", "", null).statusInfo.ReturnCode);
            // Category 14 is the favourites category, so its rows come from the user's own list
            // and carry its RowActions.
            ContentListInfo favourites = api.ReturnContentList(1, "news", "&CataID=14", 1);
            Assert.Equal("天津港吞吐量增长", favourites.cItems.Single().Title);
            Assert.Equal("取消收藏", favourites.cItems[0].actionItems[1].ActionName);
            // The unfav action names the favourite by its source ID, n2.
            Assert.True(api.ReturnDZStatus(1, "unfav", "", "n2").Status);
            Assert.Empty(api.ReturnContentList(1, "news", "&CataID=14", 1).cItems);

            string file = Path.Combine(TestEnv.Dir, "upload.txt");
            File.WriteAllText(file, "hello");
            // Any file sent with a Result call is recorded as an upload, whatever the ActionID.
            // The title carries the file name and its length, 5 bytes for "hello".
            Assert.Equal("已上传1个文件", api.ReturnActionResult(1, "upload", "", "", new[] { file }).statusInfo.ReturnCode);
            Assert.Equal("上传：upload.txt（5字节）", api.ReturnContentList(1, "news", "&CataID=14", 1).cItems.Single().Title);
            Assert.False(api.ReturnActionResult(1, "nothing", "", "", null).statusInfo.Status);
        }

        [Fact]
        public void AccountCalls()
        {
            API api = TestEnv.Connect();
            string name = "u" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Assert.NotEqual("", api.ReturnUserRegInfo("UserName=" + name + "&PassWord=p1&UserPhone=&UserEmail=&").LoginStr);
            LoginStatusInfo taken = api.ReturnUserRegInfo("UserName=" + name + "&PassWord=p1&");
            Assert.Equal("", taken.LoginStr);
            Assert.Equal("用户名“" + name + "”已被使用", taken.Status.ReturnCode);
            Assert.Equal("用户名或密码错误", api.ReturnLoginInfo("U=" + name + "&P=bad&").Status.ReturnCode);

            AutoRegStatusInfo auto = api.ReturnAutoLoginInfo();
            Assert.StartsWith("wm", auto.UserName);
            // Auto-registration returns a "wm" name and a random six-digit password, and that pair
            // logs in.
            Assert.NotEqual("", api.ReturnLoginInfo("U=" + auto.UserName + "&P=" + auto.PassWord + "&").LoginStr);

            api = TestEnv.Connect(name, "p1");
            Assert.Equal("当前密码不正确", api.ReturnEditPswInfo("OldPassWord=x&NewPassWord=p2&").ReturnCode);
            Assert.True(api.ReturnEditPswInfo("OldPassWord=p1&NewPassWord=p2&").Status);
            // The password was changed to p2 above, so renaming with the old p1 fails and no
            // LoginStr is returned.
            Assert.Equal("", api.ReturnUserNameEditInfo("PassWord=p1&NewUserName=" + name + "x&").LoginStr);
            Assert.NotEqual("", api.ReturnUserNameEditInfo("PassWord=p2&NewUserName=" + name + "x&").LoginStr);
            Assert.NotEqual("", api.ReturnLoginInfo("U=" + name + "x&P=p2&").LoginStr);
            Assert.False(TestEnv.Connect().ReturnEditPswInfo("OldPassWord=p2&NewPassWord=p3&").Status);
        }

        [Fact]
        public void NoticesComeOneAtATimeAfterLastID()
        {
            API api = TestEnv.Connect();
            // Each call returns only the notice with the lowest ID above LastID, and NewLastID
            // moves to that ID.
            NotifyInfo first = api.ReturnNotifyInfo("1.0", 0);
            Assert.Equal(1, first.NewLastID);
            Assert.Equal("", first.NotifyItems.Single().DownURL);
            NotifyInfo second = api.ReturnNotifyInfo("1.0", 1);
            Assert.Equal(TestEnv.Service.BaseUrl + "/files/update.cab", second.NotifyItems.Single().DownURL);
            // With no notice above 2, Items is empty and NewLastID stays at 2.
            Assert.Empty(api.ReturnNotifyInfo("1.0", 2).NotifyItems);
        }
    }

    /// <summary>L6: WebIF's GET, long-URL POST, gzip answers, the one retry through the proxy, and a failure.</summary>
    public class WebIFTests
    {
        [Fact]
        public void GetAndLongUrlPostReadGzipAnswers()
        {
            TestEnv.Connect();
            string url = TestEnv.Service.BaseUrl + "/passport/userLogin.xml?U=demo&P=1234";
            using (WebIF get = new WebIF(url))
            {
                Assert.True(get.IsOK);
                Assert.StartsWith("<?xml", get.Webstring);
                Assert.Contains("<LoginStr>", get.Webstring);
            }
            // The test expects no proxy retry for a request that succeeded.
            Assert.Equal("", Registry.ReadValue("PROXY"));
            // The padding takes the URL past 500 characters, so the query is sent as a POST body,
            // and the answer is still read.
            using (WebIF post = new WebIF(url + "&Pad=" + new string('x', 600)))
                Assert.Contains("<LoginStr>", post.Webstring);
        }

        /// <summary>
        /// A server on a free port that reads each request whole into requests; the first
        /// connection is closed without an answer when failFirst, the others get a plain "OK".
        /// </summary>
        static System.Net.Sockets.TcpListener Serve(System.Collections.Generic.List<string> requests, int count, bool failFirst)
        {
            System.Net.Sockets.TcpListener server = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            server.Start();
            System.Text.Encoding latin1 = System.Text.Encoding.GetEncoding(28591);
            new Thread(() =>
            {
                for (int i = 0; i < count; i++)
                    using (System.Net.Sockets.TcpClient c = server.AcceptTcpClient())
                    {
                        Stream net = c.GetStream();
                        string request = "";
                        while (!request.Contains("\r\n\r\n"))
                            request += latin1.GetString(new[] { (byte)net.ReadByte() });
                        string length = request.Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.StartsWith("Content-Length:"));
                        for (int n = length == null ? 0 : int.Parse(length.Substring(15)); n > 0; n--)
                            request += latin1.GetString(new[] { (byte)net.ReadByte() });
                        lock (requests)
                            requests.Add(request);
                        byte[] answer = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 2\r\nConnection: close\r\n\r\nOK");
                        // With failFirst the first client is disposed without an answer, so that
                        // connection just closes.
                        if (!failFirst || i > 0)
                            net.Write(answer, 0, answer.Length);
                    }
            }) { IsBackground = true }.Start();
            return server;
        }

        [Fact]
        public void AFailedRequestIsRetriedOnceThroughTheProxy()
        {
            TestEnv.Connect();
            System.Collections.Generic.List<string> requests = new System.Collections.Generic.List<string>();
            System.Net.Sockets.TcpListener flaky = Serve(requests, 2, true);
            // Over 500 characters: the query goes as a POST body, on the retry too.
            string url = "http://127.0.0.1:" + ((IPEndPoint)flaky.LocalEndpoint).Port + "/a?b=1&pad=" + new string('x', 600);
            using (WebIF web = new WebIF(url))
            {
                Assert.Equal("OK", web.Webstring);
                Assert.Equal("", web.ErrorStr);
            }
            flaky.Stop();
            // Both the failed attempt and the retry arrive as POST with the query in the body.
            Assert.Equal(2, requests.Count);
            Assert.All(requests, r => Assert.StartsWith("POST /a ", r));
            Assert.All(requests, r => Assert.EndsWith("&b=1&pad=" + new string('x', 600), r));
            Assert.Equal("1", Registry.ReadValue("PROXY"));
            // Nothing listens on a free port, so the request fails and the error text names the
            // exception type.
            using (WebIF down = new WebIF("http://127.0.0.1:" + TestEnv.FreePort() + "/x"))
            {
                Assert.False(down.IsOK);
                Assert.Null(down.Webstring);
                Assert.Contains("WebException", down.ErrorStr);
            }
        }

        [Fact]
        public void UploadsAreClosedAndTheirAnswersRead()
        {
            TestEnv.Connect();
            string file = Path.Combine(TestEnv.Dir, "upload.txt");
            File.WriteAllText(file, "hello");
            using (WebIF gzip = new WebIF(TestEnv.Service.BaseUrl + "/action/Result.xml", "ZID=1&ActionID=upload", new[] { file }))
            {
                Assert.True(gzip.IsOK);
                Assert.Contains("<StatusInfo>", gzip.Webstring);
            }
            System.Collections.Generic.List<string> requests = new System.Collections.Generic.List<string>();
            System.Net.Sockets.TcpListener plain = Serve(requests, 1, false);
            using (WebIF web = new WebIF("http://127.0.0.1:" + ((IPEndPoint)plain.LocalEndpoint).Port + "/up", "a=1&b=2", new[] { file }))
            {
                Assert.True(web.IsOK);
                Assert.Equal("OK", web.Webstring);
            }
            plain.Stop();
            // The boundary is read from the Content-Type header. The body must end with the file's
            // bytes and the closing boundary, which shows the multipart body was finished.
            string boundary = requests[0].Split(new[] { "boundary=" }, StringSplitOptions.None)[1].Split('\r')[0];
            Assert.EndsWith("\r\nhello\r\n--" + boundary + "--\r\n", requests[0]);
        }
    }
}
