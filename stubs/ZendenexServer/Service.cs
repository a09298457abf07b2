// Stand-in for the content service (see Server.cs): the answers of every endpoint DalnoVel.API calls.
// Users, their subscriptions, favourites and settings live in memory while the stand-in runs.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace ZendenexServer
{
    public class Service
    {
        const int ListPageSize = 5;
        const int ChannelPageSize = 8;
        const int HtmlPageSize = 30;

        class User
        {
            public string Name, Password, LoginStr;
            public List<int> Channels;
            public List<XElement> Favourites = new List<XElement>();
            public Dictionary<string, bool> Settings = new Dictionary<string, bool>();
            public int Checkins;
        }

        readonly XElement data;
        readonly string dir, host;
        readonly object sync = new object();
        readonly List<User> users = new List<User>();
        readonly Dictionary<string, User> logins = new Dictionary<string, User>();
        readonly Random random = new Random();
        int autoCount = 1000;

        public Service(string dir, string host)
        {
            this.dir = dir;
            this.host = host;
            data = XElement.Parse(File.ReadAllText(Path.Combine(dir, "data.xml")).Replace("{host}", host));
            foreach (XElement u in data.Elements("User"))
                AddUser(A(u, "Name"), A(u, "Password"));
        }

        public Reply Handle(Request q)
        {
            if (q.Path == "/utility/htmlshow.xml")
                return Xml(HtmlShow(q));
            if (q.Path == "/utility/imageshow.ashx")
                return Fetch(q["u"]);
            if (q.Path.StartsWith("/icon/") || q.Path.StartsWith("/img/"))
                return Picture(q.Path);
            if (q.Path.StartsWith("/pages/"))
                return SiteFile(Path.Combine(dir, "site", Path.GetFileName(q.Path)), "text/html; charset=utf-8");
            if (q.Path.StartsWith("/files/"))
                return new Reply { ContentType = "text/plain", Body = Encoding.UTF8.GetBytes("file " + Path.GetFileName(q.Path)) };
            lock (sync)
            {
                User user;
                logins.TryGetValue(q["EncryptUserInfo"], out user);
                switch (q.Path)
                {
                    case "/content/zidlist.xml": return Xml(ZIDList(q, user));
                    case "/content/list.xml": return Xml(List(q, user));
                    case "/content/show.xml": return Xml(Show(q));
                    case "/content/zidadd.xml": return Xml(Subscribe(q, user, true));
                    case "/content/ziddel.xml": return Xml(Subscribe(q, user, false));
                    case "/action/show.xml": return Xml(Form(q));
                    case "/action/catalog.xml": return Xml(Catalog(q));
                    case "/action/result.xml": return Xml(Result(q, user));
                    case "/passport/userlogin.xml": return Xml(Login(q));
                    case "/passport/userreg.xml": return Xml(Register(q));
                    case "/passport/userregauto.xml": return Xml(RegisterAuto());
                    case "/passport/userpswedit.xml": return Xml(EditPassword(q, user));
                    case "/passport/usernameedit.xml": return Xml(EditName(q, user));
                    case "/utility/notify.xml": return Xml(Notice(q));
                }
            }
            return new Reply { Status = 404, ContentType = "text/plain", Body = Encoding.UTF8.GetBytes("not found") };
        }

        #region XML shapes

        static string A(XElement e, string name)
        {
            XAttribute a = e.Attribute(name);
            return a == null ? "" : a.Value;
        }

        static Reply Xml(XElement root)
        {
            // Line breaks are written as character references so that "\r\n" in a text reaches
            // HtmlShow as it was.
            MemoryStream body = new MemoryStream();
            using (System.Xml.XmlWriter w = System.Xml.XmlWriter.Create(body, new System.Xml.XmlWriterSettings { Encoding = new UTF8Encoding(false), NewLineHandling = System.Xml.NewLineHandling.Entitize }))
                root.Save(w);
            return new Reply { Body = body.ToArray() };
        }

        static XElement Z(params object[] content)
        {
            return new XElement("Zendenex", content);
        }

        static XElement Status(bool ok, string message)
        {
            return new XElement("StatusInfo", new XElement("Status", ok ? 1 : 0), new XElement("ReturnCode", message),
                new XElement("ErrorDetailCode", ok ? 0 : 1), new XElement("Version", 2));
        }

        static XElement Fail(string message)
        {
            return Z(Status(false, message));
        }

        /// <summary>One page of rows by CurrentPage and PageSize, and the PageInfo that describes it.</summary>
        static List<T> Paged<T>(List<T> all, Request q, int defaultSize, out XElement pageInfo)
        {
            int size = Math.Max(1, q["PageSize"] == "" ? defaultSize : Math.Min(int.Parse(q["PageSize"]), 10000));
            int pages = Math.Max(1, (all.Count + size - 1) / size);
            int page = Math.Min(Math.Max(1, q["CurrentPage"] == "" ? 1 : int.Parse(q["CurrentPage"])), pages);
            pageInfo = new XElement("PageInfo", new XElement("CurrentPage", page), new XElement("PageSize", size),
                new XElement("TotalPages", pages), new XElement("TotalCounts", all.Count));
            return all.Skip((page - 1) * size).Take(size).ToList();
        }

        static XElement ActionItem(object zid, string id, string name, string type, string source, string param, bool isDefault)
        {
            return new XElement("ActionItem", new XElement("ZID", zid), new XElement("ActionID", id), new XElement("ActionName", name),
                new XElement("ActionType", type), new XElement("SourceID", source), new XElement("ActionParam", param),
                new XElement("DefaultAction", isDefault ? "true" : "false"));
        }

        #endregion

        #region Channels and subscriptions

        User AddUser(string name, string password)
        {
            // The login string is made from the name the user was created with, so that a user of
            // data.xml stays logged in across restarts of the stand-in and keeps it when renamed.
            string login = "L" + BitConverter.ToString(System.Security.Cryptography.MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(name.ToLowerInvariant()))).Replace("-", "").Substring(0, 16);
            while (logins.ContainsKey(login))
                login += "x";
            User u = new User { Name = name, Password = password, LoginStr = login, Channels = DefaultChannels() };
            logins[login] = u;
            foreach (XElement s in data.Elements("Setting"))
                u.Settings[A(s, "Key")] = A(s, "Default") == "1";
            users.Add(u);
            return u;
        }

        List<int> DefaultChannels()
        {
            return data.Elements("Channel").Where(c => A(c, "Subscribed") == "true").Select(c => int.Parse(A(c, "ZID"))).ToList();
        }

        XElement Channel(int zid)
        {
            return data.Elements("Channel").FirstOrDefault(c => A(c, "ZID") == zid.ToString());
        }

        /// <summary>GetAll=0: the user's channels (a guest's are the default ones); GetAll=1: every channel, paged, with IsSelected.</summary>
        XElement ZIDList(Request q, User user)
        {
            List<int> mine = user == null ? DefaultChannels() : user.Channels;
            List<XElement> channels = q["GetAll"] == "1"
                ? data.Elements("Channel").ToList()
                : mine.Select(Channel).Where(c => c != null).ToList();
            if (q["GetAll"] == "1" && user == null)
                return Fail("请先登录");
            XElement pageInfo;
            List<XElement> page = Paged(channels, q, q["GetAll"] == "1" ? ChannelPageSize : 1000, out pageInfo);
            return Z(Status(true, ""), pageInfo, new XElement("Items", page.Select(c => new XElement("Item",
                new XElement("ZID", A(c, "ZID")), new XElement("ZName", A(c, "Name")),
                new XElement("ZIMG", host + "/icon/" + A(c, "ZID") + "/{0}.png"), new XElement("ImgVer", "1"),
                new XElement("IsSelected", mine.Contains(int.Parse(A(c, "ZID"))) ? "true" : "false"),
                new XElement("ActionItems", c.Elements("Action").Select(a => ActionItem(A(c, "ZID"), A(a, "ID"), A(a, "Name"),
                    A(a, "Type"), A(a, "Source"), A(a, "Param"), A(a, "Default") == "true")))))));
        }

        XElement Subscribe(Request q, User user, bool add)
        {
            if (user == null)
                return Fail("请先登录");
            int zid;
            XElement channel = int.TryParse(q["ZID"], out zid) ? Channel(zid) : null;
            if (channel == null)
                return Fail("没有这个频道");
            if (add == user.Channels.Contains(zid))
                return Fail(add ? "您已订阅“" + A(channel, "Name") + "”" : "您没有订阅“" + A(channel, "Name") + "”");
            if (add)
                user.Channels.Add(zid);
            else
                user.Channels.Remove(zid);
            return Z(Status(true, (add ? "已添加：" : "已删除：") + A(channel, "Name")));
        }

        #endregion

        #region Lists

        /// <summary>
        /// A channel action's category (CataID, or the action's root), a search action's matches, the
        /// latest items of the user's channels (blank ActionID), or a settings list (Option, Notify).
        /// </summary>
        XElement List(Request q, User user)
        {
            int zid = q["ZID"] == "" ? 0 : int.Parse(q["ZID"]);
            string action = q["ActionID"];
            if (action == "Option" || action == "Notify")
                return SettingsList(q, user, action);
            if (zid == 0 && action == "")
            {
                List<int> mine = user == null ? DefaultChannels() : user.Channels;
                List<XElement> latest = data.Descendants("Item").Where(i => mine.Contains(ZidOf(i)) && A(i, "Date") != "")
                    .OrderByDescending(i => A(i, "Date")).ToList();
                return Rows(q, user, "最新内容", latest, null, "");
            }
            XElement channel = Channel(zid);
            XElement act = channel == null ? null : channel.Elements("Action").FirstOrDefault(a => A(a, "ID") == action);
            if (act == null)
                return Fail("没有这个栏目");
            if (A(act, "Type") == "3")
                return Rows(q, user, A(channel, "Name") + "搜索结果", Search(channel, q), null, "没有找到符合条件的内容");
            XElement cata = channel.Descendants("Cata").FirstOrDefault(c => A(c, "ID") == q["CataID"])
                ?? channel.Elements("Cata").FirstOrDefault(c => A(c, "Action") == action);
            if (cata == null)
                return Fail("没有这个栏目");
            List<XElement> items = A(cata, "Favourites") == "true" ? (user == null ? new List<XElement>() : user.Favourites) : cata.Elements("Item").ToList();
            XElement answer = Rows(q, user, cata.Parent.Name == "Cata" ? A(cata, "Name") : A(channel, "Name"), items, cata.Elements("Cata").ToList(), A(cata, "Comment"),
                A(cata, "Favourites") == "true" ? A(cata, "RowActions") : null);
            if (cata.Parent.Name == "Cata")
            {
                answer.Add(new XElement("HasBack", "true"));
                answer.Add(new XElement("BackParam", cata.Parent.Parent.Name == "Cata" ? "&CataID=" + A(cata.Parent, "ID") : ""));
            }
            else if (channel.Elements("Action").Any(a => A(a, "ID") == "search"))
            {
                answer.Add(new XElement("ActionItems", ActionItem(zid, "search", "搜索", "3", "", "", false)));
            }
            return answer;
        }

        XElement Rows(Request q, User user, string title, List<XElement> items, List<XElement> catas, string comment, string rowActions = null)
        {
            catas = catas ?? new List<XElement>();
            List<XElement> rows = catas.Concat(items).ToList();
            XElement pageInfo;
            List<XElement> page = Paged(rows, q, ListPageSize, out pageInfo);
            return Z(Status(true, ""), pageInfo, new XElement("Title", title), rows.Count == 0 ? new XElement("Comment", comment) : null,
                new XElement("LItems", page.Where(r => r.Name == "Cata").Select(c => new XElement("LItem",
                    new XElement("CataID", A(c, "ID")), new XElement("CataName", A(c, "Name")), new XElement("ActionParam", "&CataID=" + A(c, "ID"))))),
                new XElement("CItems", page.Where(r => r.Name == "Item").Select(i => CItem(i, rowActions))));
        }

        int ZidOf(XElement item)
        {
            XElement channel = item.Ancestors("Channel").FirstOrDefault();
            return channel == null ? 0 : int.Parse(A(channel, "ZID"));
        }

        /// <summary>An item row with the actions of its category, or the given ones (favourites).</summary>
        XElement CItem(XElement i, string rowActions)
        {
            XElement channel = i.Ancestors("Channel").FirstOrDefault();
            XElement cata = i.Ancestors("Cata").FirstOrDefault(c => A(c, "RowActions") != "");
            string id = A(i, "ID");
            string keys = rowActions ?? (cata == null ? "" : A(cata, "RowActions"));
            return new XElement("CItem", new XElement("ID", id), new XElement("Title", A(i, "Title")), new XElement("AddDate", A(i, "Date")),
                new XElement("SourceName", A(i, "Source")), new XElement("WebLink", A(i, "WebLink")), new XElement("ContentType", A(i, "Type")),
                new XElement("Summary", A(i, "Summary")), new XElement("ZID", ZidOf(i)), new XElement("ZName", channel == null ? "" : A(channel, "Name")),
                new XElement("ActionItems", keys.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(k => data.Elements("RowAction").First(r => A(r, "Key") == k)).Select(r =>
                    ActionItem(ZidOf(i), A(r, "ActionID"), A(r, "Name"), A(r, "Type"), A(r, "Source").Replace("{id}", id), A(r, "Param"), A(r, "Default") == "true"))));
        }

        /// <summary>
        /// Items of the channel whose title holds the keyword and whose attributes match every other
        /// field the search form sent; sort=hot orders them by hits.
        /// </summary>
        List<XElement> Search(XElement channel, Request q)
        {
            IEnumerable<XElement> found = channel.Descendants("Item");
            foreach (XElement f in data.Elements("Form").Elements("Field"))
            {
                string field = A(f, "ID"), value = q[field];
                if (value == "" || field == "sort")
                    continue;
                found = field == "keyword" ? found.Where(i => A(i, "Title").Contains(value))
                    : field == "region" ? found.Where(i => data.Elements("Catalog").Elements("Option").Any(o => A(o, "Value") == A(i, "city") && A(o, "Parent") == value))
                    : found.Where(i => A(i, field) == value);
            }
            return (q["sort"] == "hot" ? found.OrderByDescending(i => A(i, "Hits") == "" ? 0 : int.Parse(A(i, "Hits"))) : found.OrderByDescending(i => A(i, "Date"))).ToList();
        }

        XElement SettingsList(Request q, User user, string list)
        {
            if (user == null)
                return Fail("请先登录");
            List<XElement> rows = data.Elements("Setting").Where(s => A(s, "List") == list).Select(s => new XElement("CItem",
                new XElement("ID", A(s, "Key")), new XElement("Title", A(s, "Name") + "：" + (user.Settings[A(s, "Key")] ? "开" : "关")),
                new XElement("ActionItems", ActionItem(0, "toggle", "切换", "4", A(s, "Key"), "", true)))).ToList();
            XElement pageInfo;
            List<XElement> page = Paged(rows, q, ListPageSize, out pageInfo);
            return Z(Status(true, ""), pageInfo, new XElement("Title", list == "Option" ? "设置" : "通知设置"), new XElement("CItems", page));
        }

        #endregion

        #region Content pages, forms, catalogs and actions

        /// <summary>Page Nav of an item's content: its own pages, or one page made from its summary.</summary>
        XElement Show(Request q)
        {
            XElement item = data.Descendants("Item").FirstOrDefault(i => A(i, "ID") == q["SourceID"]);
            if (item == null)
                return Fail("内容不存在或已删除");
            List<XElement> pages = item.Elements("Page").ToList();
            if (pages.Count == 0)
                pages.Add(new XElement("Page", new XElement("P", new XAttribute("Type", "0"), new XAttribute("Txt", A(item, "Summary")))));
            int nav = Math.Min(Math.Max(1, q["Nav"] == "" ? 1 : int.Parse(q["Nav"])), pages.Count);
            List<XElement> items = pages[nav - 1].Elements("P").Select(p => HtmlItem(A(p, "Type"), A(p, "Txt"), A(p, "Url"), A(p, "Img"), 0)).ToList();
            AddNav(items, nav, pages.Count);
            return Z(Status(true, ""), new XElement("Title", A(item, "Title")), new XElement("CorpTitle", A(item, "Title")),
                new XElement("CorpAddDate", A(item, "Date")), new XElement("CorpSource", A(item, "Source")), new XElement("Items", items),
                new XElement("ActionItems", ActionItem(ZidOf(item), "fav", "收藏", "4", A(item, "ID"), "", false)));
        }

        static XElement HtmlItem(string type, string txt, string url, string img, int nav)
        {
            return new XElement("Item", new XElement("TYPE", type), new XElement("TXT", txt), new XElement("URL", url),
                new XElement("IMGURL", img), new XElement("NAVID", nav));
        }

        static void AddNav(List<XElement> items, int nav, int pages)
        {
            if (pages < 2)
                return;
            items.Add(HtmlItem("-2", "", "", "", 0));
            for (int n = 1; n <= pages; n++)
                items.Add(n == nav ? HtmlItem("0", "[" + n + "]", "", "", 0) : HtmlItem("-1", n.ToString(), "", "", n));
        }

        XElement Form(Request q)
        {
            XElement form = data.Elements("Form").FirstOrDefault(f => A(f, "ID") == q["ActionID"]);
            if (form == null)
                return Fail("没有这个表单");
            return Z(Status(true, ""), new XElement("Title", A(form, "Title")), new XElement("Items", form.Elements("Field").Select(f => new XElement("Item",
                new XElement("ID", A(f, "ID")), new XElement("Description", A(f, "Description")), new XElement("Hint", A(f, "Hint")),
                new XElement("TYPE", A(f, "Type")), new XElement("DefaultValue", A(f, "Default")), new XElement("CataLogID", A(f, "CataLogID")),
                new XElement("AttachCataID", A(f, "AttachCataID")), new XElement("TextAllowEmpty", A(f, "AllowEmpty") == "true" ? "true" : "false"),
                new XElement("TextMaxLength", A(f, "TextMaxLength") == "" ? "0" : A(f, "TextMaxLength")), new XElement("TextReg", A(f, "TextReg")),
                new XElement("TextRegHint", A(f, "TextRegHint")),
                new XElement("SItems", f.Elements("Option").Select(o => new XElement("SItem", new XElement("Text", A(o, "Text")), new XElement("Value", A(o, "Value")))))))));
        }

        /// <summary>The options of catalog CataLogID; in a catalog whose options have parents, those under CataValue.</summary>
        XElement Catalog(Request q)
        {
            XElement catalog = data.Elements("Catalog").FirstOrDefault(c => A(c, "ID") == q["CataLogID"]);
            if (catalog == null)
                return Fail("没有这个分类");
            IEnumerable<XElement> options = catalog.Elements("Option").Where(o => q["CataValue"] == "" || A(o, "Parent") == "" || A(o, "Parent") == q["CataValue"]);
            return Z(Status(true, ""), new XElement("Items", options.Select(o => new XElement("Item", new XElement("Text", A(o, "Text")), new XElement("Value", A(o, "Value"))))));
        }

        /// <summary>
        /// fav/unfav keep the item in the user's favourites, toggle flips a setting, checkin counts;
        /// files sent with any action are kept among the favourites as uploads.
        /// </summary>
        XElement Result(Request q, User user)
        {
            if (user == null)
                return Fail("请先登录");
            if (q.Files.Count > 0)
            {
                foreach (KeyValuePair<string, byte[]> f in q.Files)
                    user.Favourites.Add(new XElement("Item", new XAttribute("ID", "up" + user.Favourites.Count),
                        new XAttribute("Title", "上传：" + Path.GetFileName(f.Key.Replace('\\', '/')) + "（" + f.Value.Length + "字节）")));
                return Z(Status(true, "已上传" + q.Files.Count + "个文件"));
            }
            string source = q["SourceID"];
            XElement item = data.Descendants("Item").FirstOrDefault(i => A(i, "ID") == source);
            switch (q["ActionID"])
            {
                case "fav":
                    if (item == null)
                        return Fail("内容不存在或已删除");
                    if (user.Favourites.Contains(item))
                        return Fail("您已收藏过：" + A(item, "Title"));
                    user.Favourites.Add(item);
                    return Z(Status(true, "已收藏：" + A(item, "Title")));
                case "unfav":
                    XElement kept = user.Favourites.FirstOrDefault(i => A(i, "ID") == source);
                    if (kept == null)
                        return Fail("没有收藏这项内容");
                    user.Favourites.Remove(kept);
                    return Z(Status(true, "已取消收藏：" + A(kept, "Title")));
                case "toggle":
                    XElement setting = data.Elements("Setting").FirstOrDefault(s => A(s, "Key") == source);
                    if (setting == null)
                        return Fail("没有这项设置");
                    user.Settings[source] = !user.Settings[source];
                    return Z(Status(true, A(setting, "Name") + "已" + (user.Settings[source] ? "打开" : "关闭")));
                case "checkin":
                    user.Checkins++;
                    return Z(Status(true, "签到成功，您已签到" + user.Checkins + "次"));
            }
            return Fail("不支持的操作");
        }

        #endregion

        #region Users

        XElement LoginAnswer(User u, string message)
        {
            return Z(Status(true, message), new XElement("LoginStr", u.LoginStr));
        }

        User Find(string name)
        {
            return users.FirstOrDefault(u => string.Equals(u.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        XElement Login(Request q)
        {
            User u = Find(q["U"]);
            if (u == null || u.Password != q["P"])
                return Fail("用户名或密码错误");
            return LoginAnswer(u, "登录成功");
        }

        XElement Register(Request q)
        {
            string name = q["UserName"].Trim();
            if (name == "" || q["PassWord"] == "")
                return Fail("用户名和密码不能为空");
            if (Find(name) != null)
                return Fail("用户名“" + name + "”已被使用");
            return LoginAnswer(AddUser(name, q["PassWord"]), "注册成功");
        }

        XElement RegisterAuto()
        {
            string name;
            do { name = "wm" + (++autoCount); } while (Find(name) != null);
            User u = AddUser(name, random.Next(100000, 1000000).ToString());
            return Z(Status(true, "注册成功"), new XElement("UserName", u.Name), new XElement("PassWord", u.Password), new XElement("LoginStr", u.LoginStr));
        }

        XElement EditPassword(Request q, User user)
        {
            if (user == null)
                return Fail("请先登录");
            if (user.Password != q["OldPassWord"])
                return Fail("当前密码不正确");
            if (q["NewPassWord"] == "")
                return Fail("新密码不能为空");
            user.Password = q["NewPassWord"];
            return Z(Status(true, "密码已修改"));
        }

        XElement EditName(Request q, User user)
        {
            if (user == null)
                return Fail("请先登录");
            if (user.Password != q["PassWord"])
                return Fail("登录密码不正确");
            string name = q["NewUserName"].Trim();
            if (name == "")
                return Fail("新用户名不能为空");
            if (Find(name) != null)
                return Fail("用户名“" + name + "”已被使用");
            user.Name = name;
            return LoginAnswer(user, "登录名已改为：" + name);
        }

        XElement Notice(Request q)
        {
            int last = q["LastID"] == "" ? 0 : int.Parse(q["LastID"]);
            XElement next = data.Elements("Notice").Where(n => int.Parse(A(n, "ID")) > last).OrderBy(n => int.Parse(A(n, "ID"))).FirstOrDefault();
            return Z(Status(true, ""), new XElement("NewLastID", next == null ? last : int.Parse(A(next, "ID"))),
                new XElement("Items", next == null ? null : new XElement("Item", new XElement("NotifyID", A(next, "ID")),
                    new XElement("NotifyTxt", A(next, "Text")), new XElement("DownURL", A(next, "DownURL")))));
        }

        #endregion

        #region Web pages and pictures

        /// <summary>
        /// The service's web-page transcoder can't be rebuilt: this reads the page at u (on this
        /// machine only) and returns its title, paragraphs, links and images as items, paged by NAV.
        /// u is the rest of the query up to the parameters every call appends, since API sends it
        /// unescaped.
        /// </summary>
        XElement HtmlShow(Request q)
        {
            string u = Request.Between(q.RawQuery, "u=", "&EncryptUserInfo=");
            Uri uri;
            string html;
            try
            {
                uri = new Uri(u);
                if (!uri.IsLoopback)
                    return Fail("无法访问该网址：" + u);
                using (WebClient web = new WebClient())
                {
                    web.Encoding = Encoding.UTF8;
                    html = web.DownloadString(uri);
                }
            }
            catch (Exception e)
            {
                return Fail("无法访问该网址：" + e.Message);
            }
            List<XElement> items = new List<XElement>();
            foreach (Match m in Regex.Matches(html, "<a\\s[^>]*href=\"([^\"]*)\"[^>]*>(.*?)</a>|<img\\s[^>]*src=\"([^\"]*)\"[^>]*>|<p[^>]*>(.*?)</p>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
            {
                if (m.Groups[1].Success)
                    items.Add(HtmlItem("1", Text(m.Groups[2].Value), new Uri(uri, WebUtility.HtmlDecode(m.Groups[1].Value)).ToString(), "", 0));
                else if (m.Groups[3].Success)
                    items.Add(HtmlItem("2", Regex.Match(m.Value, "alt=\"([^\"]*)\"").Groups[1].Value, "", new Uri(uri, WebUtility.HtmlDecode(m.Groups[3].Value)).ToString(), 0));
                else
                    items.Add(HtmlItem("0", Text(m.Groups[4].Value) + "\r\n", "", "", 0));
            }
            int pages = Math.Max(1, (items.Count + HtmlPageSize - 1) / HtmlPageSize);
            int nav = Math.Min(Math.Max(1, q["NAV"] == "" ? 1 : int.Parse(q["NAV"])), pages);
            items = items.Skip((nav - 1) * HtmlPageSize).Take(HtmlPageSize).ToList();
            AddNav(items, nav, pages);
            return Z(Status(true, ""), new XElement("Title", Text(Regex.Match(html, "<title>(.*?)</title>", RegexOptions.Singleline).Groups[1].Value)),
                new XElement("URL", uri.ToString()), new XElement("Items", items));
        }

        static string Text(string html)
        {
            return WebUtility.HtmlDecode(Regex.Replace(html, "<[^>]*>", "")).Trim();
        }

        /// <summary>ImageShow.ashx: the image at u, read from this machine only.</summary>
        static Reply Fetch(string u)
        {
            try
            {
                Uri uri = new Uri(u);
                if (uri.IsLoopback)
                    using (WebClient web = new WebClient())
                        return new Reply { ContentType = "image/png", Body = web.DownloadData(uri) };
            }
            catch (Exception) { }
            return new Reply { Status = 404, ContentType = "text/plain", Body = Encoding.UTF8.GetBytes("not found") };
        }

        /// <summary>
        /// /icon/ZID/WxH.png: the channel's icon at that size in its colour with its first character;
        /// /img/name.png: a picture for content pages.
        /// </summary>
        Reply Picture(string path)
        {
            string[] parts = path.Split('/');
            string name = Path.GetFileNameWithoutExtension(path);
            int w = 160, h = 120;
            Color color = Color.SteelBlue;
            string label = name;
            if (parts[1] == "icon")
            {
                string[] size = name.Split('x');
                if (size.Length != 2 || !int.TryParse(size[0], out w) || !int.TryParse(size[1], out h) || w < 1 || h < 1 || w > 512 || h > 512)
                    return new Reply { Status = 404, ContentType = "text/plain", Body = Encoding.UTF8.GetBytes("bad size") };
                int zid;
                XElement channel = int.TryParse(parts[2], out zid) ? Channel(zid) : null;
                if (channel == null)
                    return new Reply { Status = 404, ContentType = "text/plain", Body = Encoding.UTF8.GetBytes("no channel") };
                color = ColorTranslator.FromHtml("#" + A(channel, "Color"));
                label = A(channel, "Name").Substring(0, 1);
            }
            using (Bitmap bmp = new Bitmap(w, h))
            using (Graphics g = Graphics.FromImage(bmp))
            using (Font font = new Font(FontFamily.GenericSansSerif, Math.Max(6, h / 3), GraphicsUnit.Pixel))
            {
                g.Clear(color);
                g.DrawString(label, font, Brushes.White, new RectangleF(0, 0, w, h), new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center });
                MemoryStream png = new MemoryStream();
                bmp.Save(png, ImageFormat.Png);
                return new Reply { ContentType = "image/png", Body = png.ToArray() };
            }
        }

        static Reply SiteFile(string path, string type)
        {
            if (!System.IO.File.Exists(path))
                return new Reply { Status = 404, ContentType = "text/plain", Body = Encoding.UTF8.GetBytes("not found") };
            return new Reply { ContentType = type, Body = System.IO.File.ReadAllBytes(path) };
        }

        #endregion
    }
}
