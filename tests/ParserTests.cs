/*
 * Feeds hand-written XML in the Zendenex envelope to the parsers Basic, Content and APIForm and
 * checks the objects they return. It also checks the defaults taken for absent or malformed
 * fields, and which inputs give null, an empty list or a failed status. Fail is a StatusInfo block
 * that reports failure, and Act is an ActionItems block with one full item and one holding only a
 * name. Z wraps a fragment in the root element. Doc loads a string into an XmlDocument for the
 * Basic methods, while the Content and APIForm methods take the raw string.
 */
using System.Xml;
using DalnoVel;
using Xunit;

namespace Tests
{
    /// <summary>L2: Basic, Content and APIForm read what the service's XML says.</summary>
    public class ParserTests
    {
        /// <summary>
        /// Status 0 makes the parsed status false; ReturnCode and Version are read back by the
        /// tests.
        /// </summary>
        const string Fail = "<StatusInfo><Status>0</Status><ReturnCode>no</ReturnCode><ErrorDetailCode>1</ErrorDetailCode><Version>2</Version></StatusInfo>";
        /// <summary>
        /// The second ActionItem lacks ZID, ActionID, ActionType and DefaultAction, so it shows
        /// which defaults the parsers fill in.
        /// </summary>
        const string Act = "<ActionItems><ActionItem><ZID>3</ZID><ActionID>a1</ActionID><ActionName>Open</ActionName><ActionType>1</ActionType><DefaultAction>true</DefaultAction></ActionItem><ActionItem><ActionName>Share</ActionName></ActionItem></ActionItems>";

        static string Z(string inner) { return "<Zendenex>" + inner + "</Zendenex>"; }

        static XmlDocument Doc(string xml)
        {
            XmlDocument d = new XmlDocument();
            d.LoadXml(xml);
            return d;
        }

        [Fact]
        public void StatusAndPagingFallBackAsDocumented()
        {
            Basic b = new Basic();
            // No StatusInfo element at all counts as success.
            Assert.True(b.APIStatus(Doc(Z("<Title>t</Title>"))).Status);
            StatusInfo failed = b.APIStatus(Doc(Z(Fail)));
            Assert.False(failed.Status);
            Assert.Equal("no", failed.ReturnCode);
            Assert.Equal(2, failed.Version);
            // A StatusInfo missing ErrorDetailCode and Version is reported as failed, with a fixed
            // error message in ReturnCode, even though its Status is 1.
            StatusInfo broken = b.APIStatus(Doc(Z("<StatusInfo><Status>1</Status><ReturnCode>x</ReturnCode></StatusInfo>")));
            Assert.False(broken.Status);
            Assert.Equal("解析数据错误", broken.ReturnCode);
            // With every field present, even empty, the suggested actions are read from the
            // SuggestActionItems children.
            StatusInfo suggested = b.APIStatus(Doc(Z("<StatusInfo><Status>1</Status><ReturnCode/><ErrorDetailCode/><Version>1</Version><SuggestActionItems><Item><ActionName>Login</ActionName></Item></SuggestActionItems></StatusInfo>")));
            Assert.Equal("Login", suggested.SuggestActionItems[0].ActionName);

            // A missing PageInfo yields page 1 of 1, page size 20 and 0 items. A non-numeric
            // PageSize falls back to 20 while the valid CurrentPage 3 is kept.
            PageInfo none = b.APIPageInfo(Doc(Z("")));
            Assert.Equal(new[] { 1, 1, 20, 0 }, new[] { none.CurrentPage, none.TotalPages, none.PageSize, none.TotalCounts });
            PageInfo partial = b.APIPageInfo(Doc(Z("<PageInfo><CurrentPage>3</CurrentPage><PageSize>x</PageSize></PageInfo>")));
            Assert.Equal(3, partial.CurrentPage);
            Assert.Equal(20, partial.PageSize);
        }

        [Fact]
        public void ActionAndSelectItemsTakeDefaultsForMissingFields()
        {
            // DocumentElement.FirstChild is the ActionItems element, so its ChildNodes are the two
            // ActionItem nodes. A missing ZID becomes 0, ActionType the empty string and
            // DefaultAction false, and a null node list gives an empty list.
            var items = new Basic().APIActionItemList(Doc(Z(Act)).DocumentElement.FirstChild.ChildNodes);
            Assert.Equal(3, items[0].ZID);
            Assert.True(items[0].DefaultAction);
            Assert.Equal(0, items[1].ZID);
            Assert.Equal(string.Empty, items[1].ActionType);
            Assert.False(items[1].DefaultAction);
            Assert.Empty(new Basic().APIActionItemList(null));
            // A missing Value becomes the empty string.
            var sel = new Basic().APISelectItem(Doc("<SItems><Item><Text>A</Text></Item></SItems>").DocumentElement.ChildNodes);
            Assert.Equal("A", sel[0].Text);
            Assert.Equal(string.Empty, sel[0].Value);
        }

        [Fact]
        public void ZIDListReadsChannelsAndIsNullOnBadXml()
        {
            // The first channel carries its own ActionItems block; the second has no ZID and no
            // actions, which gives ZID 0 and an empty action list rather than null.
            ZIDListInfo z = new Content().GetZIDList(Z("<PageInfo><CurrentPage>1</CurrentPage><PageSize>2</PageSize><TotalPages>2</TotalPages><TotalCounts>3</TotalCounts></PageInfo><Items><Item><ZID>7</ZID><ZName>News</ZName><ZIMG>http://x/{0}.png</ZIMG><IsSelected>true</IsSelected>" + Act + "</Item><Item><ZName>B</ZName></Item></Items>"));
            Assert.Equal(2, z.pageInfo.TotalPages);
            Assert.Equal(7, z.zidLists[0].ZID);
            Assert.True(z.zidLists[0].IsSelected);
            Assert.Equal("a1", z.zidLists[0].actionItemList[0].ActionID);
            Assert.Equal(0, z.zidLists[1].ZID);
            Assert.Empty(z.zidLists[1].actionItemList);
            // Unclosed XML returns null, while a failed status returns an object whose channel
            // list is empty even though Items are present.
            Assert.Null(new Content().GetZIDList("<Zendenex>"));
            Assert.Empty(new Content().GetZIDList(Z(Fail + "<Items><Item><ZID>1</ZID></Item></Items>")).zidLists);
        }

        [Fact]
        public void ContentListReadsRowsBackAndPageActions()
        {
            // The list has a back parameter, one category row, one content row with its own
            // actions, and page-level actions after the rows; the XML reader turns &amp; in
            // BackParam into a plain ampersand.
            ContentListInfo c = new Content().GetContentList(Z("<Title>T</Title><HasBack>true</HasBack><BackParam>&amp;CataID=1</BackParam><Comment>c</Comment>"
                + "<LItems><LItem><CataName>Sub</CataName><CataID>4</CataID><ActionParam>&amp;CataID=4</ActionParam></LItem></LItems>"
                + "<CItems><CItem><ID>9</ID><Title>Item</Title><ContentType>10</ContentType><WebLink>123</WebLink><ZID>2</ZID>" + Act + "</CItem></CItems>" + Act));
            Assert.Equal("T", c.Title);
            Assert.True(c.HasBack);
            Assert.Equal("&CataID=1", c.BackParam);
            Assert.Equal(4, c.lItems[0].CataID);
            Assert.Equal("10", c.cItems[0].ContentType);
            Assert.Equal(2, c.cItems[0].actionItems.Count);
            Assert.Equal(2, c.actionItems.Count);
            // A non-numeric CataID makes the whole list null, and a failed status leaves Title
            // empty.
            Assert.Null(new Content().GetContentList(Z("<LItem><CataID>x</CataID></LItem>")));
            ContentListInfo failed = new Content().GetContentList(Z(Fail + "<Title>T</Title>"));
            Assert.False(failed.statusInfo.Status);
            Assert.Equal(string.Empty, failed.Title);
        }

        [Fact]
        public void CatalogNeedsItemsWrapperAndBothFields()
        {
            Content c = new Content();
            // Items must sit inside an Items element: bare Item nodes give an empty list, and an
            // item without Value makes the result null. GetChildCataInfo reads LItem nodes without
            // a wrapper.
            Assert.Equal("v", c.GetCataLog(Z("<Items><Item><Text>t</Text><Value>v</Value></Item></Items>"))[0].Value);
            Assert.Empty(c.GetCataLog(Z("<Item><Text>t</Text><Value>v</Value></Item>")));
            Assert.Null(c.GetCataLog(Z("<Items><Item><Text>t</Text></Item></Items>")));
            Assert.Equal(2, c.GetChildCataInfo(Z("<LItem><CataName>a</CataName><CataID>2</CataID></LItem>"))[0].CataID);
        }

        [Fact]
        public void FormReadsFieldsRulesAndOptions()
        {
            // The first item is a text field with validation rules; the second is a select field
            // whose options come from its SItems.
            ApiFormInfo f = new Content().GetAPIForm(Z("<Title>Find</Title><Items><Item><ID>q</ID><TYPE>0</TYPE><Hint>h</Hint><TextAllowEmpty>false</TextAllowEmpty><TextMaxLength>5</TextMaxLength><TextReg>^\\d+$</TextReg><TextRegHint>digits</TextRegHint></Item>"
                + "<Item><ID>s</ID><TYPE>1</TYPE><CataLogID>c1</CataLogID><AttachCataID>t</AttachCataID><SItems><SItem><Text>A</Text><Value>1</Value></SItem></SItems></Item></Items>"));
            Assert.Equal("Find", f.Title);
            ApiFormShow q = f.ApiFormShowList[0];
            // TYPE stays a string while TextAllowEmpty and TextMaxLength are parsed into bool and
            // int.
            Assert.Equal(new object[] { "q", "0", false, 5, "^\\d+$", "digits" }, new object[] { q.ID, q.Type, q.TextAllowEmpty, q.TextMaxLength, q.TextReg, q.TextRegHint });
            Assert.Equal(2, f.ApiFormShowList.Count);
            Assert.Equal("c1", f.ApiFormShowList[1].CataLogID);
            Assert.Equal("t", f.ApiFormShowList[1].AttachCataID);
            Assert.Equal("1", f.ApiFormShowList[1].apiSelectItems[0].Value);
            // Text that isn't XML gives null.
            Assert.Null(new Content().GetAPIForm("x"));

            APIForm af = new APIForm();
            // GetApiFormShowList keeps an item only when all its fields are present, even if
            // empty, so an item with just an ID is dropped. A failed status is passed through in
            // statusInfo.
            Assert.Equal("d", af.GetApiFormShowList(Z("<Item><ID>a</ID><Description>d</Description><Hint/><TYPE>0</TYPE><DefaultValue/><AttachCataID/></Item>")).ApiFormShowList[0].Description);
            Assert.Empty(af.GetApiFormShowList(Z("<Item><ID>a</ID></Item>")).ApiFormShowList);
            Assert.False(af.GetApiFormShowList(Z(Fail)).statusInfo.Status);
            Assert.Equal("v", af.GetApiSelectItem(Z("<Item><Text>t</Text><Value>v</Value></Item>"))[0].Value);
            // Under a failed status, GetApiSelectItem returns no options.
            Assert.Empty(af.GetApiSelectItem(Z(Fail + "<Item><Text>t</Text><Value>v</Value></Item>")));
        }

        [Fact]
        public void ContentShowFillsPageFieldsEvenOnFailure()
        {
            // Even with a failed status, the page fields and the items, including NAVID and
            // STRONG, are filled in.
            ContentInfo ci = new Content().GetContentShow(Z(Fail + "<Title>T</Title><CorpTitle>C</CorpTitle><RedirectURL>r</RedirectURL><Items><Item><TYPE>-1</TYPE><TXT>2</TXT><NAVID>2</NAVID><STRONG>true</STRONG></Item></Items>"));
            Assert.False(ci.statusInfo.Status);
            Assert.Equal("T", ci.Title);
            Assert.Equal("C", ci.CorpTitle);
            Assert.Equal("r", ci.RedirectURL);
            Assert.Equal(2, ci.HtmlContentInfos[0].NAVID);
            Assert.True(ci.HtmlContentInfos[0].STRONG);

            // GetHtmlInfo reads the redirect from a Redirect element rather than RedirectURL, and
            // skips an item with no TYPE.
            HtmlPageInfo hp = new Content().GetHtmlInfo(Z("<Title>T</Title><Redirect>r</Redirect><Items><Item><TYPE>1</TYPE><URL>u</URL></Item><Item><TXT>no type</TXT></Item></Items>"));
            Assert.Equal("r", hp.RedirectURL);
            Assert.Single(hp.HtmlContentInfos);
            // With OptimizeMode present, the Title comes back empty.
            Assert.Equal(string.Empty, new Content().GetHtmlInfo(Z("<OptimizeMode>1</OptimizeMode><Title>T</Title>")).Title);
        }

        [Fact]
        public void ResultsLoginsAndNotices()
        {
            Content c = new Content();
            // The action result keeps its actions under a failed status; broken XML gives null.
            // GetResult reports success for an empty envelope but returns null for an empty
            // string.
            ActionResult ar = c.GetActionResult(Z(Fail + Act));
            Assert.False(ar.statusInfo.Status);
            Assert.Equal(2, ar.actionItems.Count);
            Assert.Null(c.GetActionResult("<x"));
            Assert.True(c.GetResult(Z("")).Status);
            Assert.Null(c.GetResult(""));

            Assert.Equal("L1", c.GetLoginStatus(Z("<LoginStr>L1</LoginStr>")).LoginStr);
            // A refused login clears LoginStr and carries the failure's ReturnCode.
            LoginStatusInfo refused = c.GetLoginStatus(Z(Fail + "<LoginStr>L1</LoginStr>"));
            Assert.Equal("", refused.LoginStr);
            Assert.Equal("no", refused.Status.ReturnCode);
            AutoRegStatusInfo auto = c.GetAutoRegStatus(Z("<UserName>u</UserName><PassWord>p</PassWord><LoginStr>L</LoginStr>"));
            Assert.Equal(new[] { "u", "p", "L" }, new[] { auto.UserName, auto.PassWord, auto.LoginStr });
            // GetAutoRegStatus returns an object even for input that isn't XML.
            Assert.NotNull(c.GetAutoRegStatus("bad"));

            NotifyInfo n = c.GetNotifyInfo(Z("<NewLastID>5</NewLastID><Items><Item><NotifyID>5</NotifyID><NotifyTxt>new</NotifyTxt><DownURL>http://d</DownURL></Item></Items>"));
            Assert.Equal(5, n.NewLastID);
            Assert.Equal("http://d", n.NotifyItems[0].DownURL);
            // A NewLastID too large for an int makes the notice null, while GetNewCheck reads the
            // same value as a long. A NewCheck without NewCount is null, and a failed status gives
            // NewCount 0.
            Assert.Null(c.GetNotifyInfo(Z("<NewLastID>99999999999</NewLastID>")));

            NewCheck nc = c.GetNewCheck(Z("<NewLastID>99999999999</NewLastID><NewCount>2</NewCount>"));
            Assert.Equal(99999999999L, nc.NewLastID);
            Assert.Null(c.GetNewCheck(Z("<NewLastID>1</NewLastID>")));
            Assert.Equal(0, c.GetNewCheck(Z(Fail)).NewCount);

            ApiOptionListInfo o = c.GetOptionList(Z("<Items><Item><OptionID>1</OptionID><OptionName>n</OptionName></Item></Items>"));
            Assert.Equal("n", o.ApiOptionLists[0].optionName);
            MyDZNewInfo dz = c.GetMyDZNewList(Z("<Items><Item><ID>1</ID><Title>t</Title><IsRead>true</IsRead></Item></Items>"));
            Assert.True(dz.MyDZNewList[0].IsRead);
            // A non-numeric ID makes the whole list null.
            Assert.Null(c.GetMyDZNewList(Z("<Item><ID>x</ID></Item>")));
        }
    }
}
