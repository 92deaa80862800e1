/*
 * Tests the program's in-memory database, the purge of a subscription's items and the text helpers
 * of Utils with xUnit. Every database test starts from a fresh database made by
 * Helpers.NewDatabase and fills its tables through Helpers.Insert, which takes column names and
 * values in turn. Run wraps the common case of one equality query, or two joined by And or Or, so
 * each logic check fits on one line. The save test writes the database as binary, as XML and as
 * record files, then reads them back.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using workingTitle;
using Xunit;
using Record = workingTitle.Record;

namespace Tests
{
	public class DatabaseTests
	{
		/// <summary>
		/// Both records belong to subscription 1 and differ in title and link, so each equality on
		/// title or link matches exactly one of them.
		/// </summary>
		Table TwoItems()
		{
			Table items = Helpers.NewDatabase().GetTable("Items");
			Helpers.Insert(items, "id", 1, "subId", 1, "title", "t1", "link", "l1");
			Helpers.Insert(items, "id", 2, "subId", 1, "title", "t2", "link", "l2");
			return items;
		}

		/// <summary>
		/// Builds the equality l1 = r1 and, only when op is given, adds the operator and a second
		/// equality l2 = r2; otherwise l2 and r2 are ignored. For example, Run(items, "title",
		/// "t1", LogicCode.Or, "link", "l2") matches both records of TwoItems.
		/// </summary>
		ArrayList Run(Table t, string l1, object r1, LogicCode? op = null, string l2 = null, object r2 = null)
		{
			Query q = new Query(t);
			q.AddExpression(l1, OpCode.Equals, r1);
			if (op != null)
			{
				q.AddLogicOperator(op.Value);
				q.AddExpression(l2, OpCode.Equals, r2);
			}
			return q.Run();
		}

		[Fact]
		public void SaveAndLoadKeepTablesRecordsAndIdentity()
		{
			Database db = Helpers.NewDatabase();
			Table subs = db.GetTable("Subscriptions");
			// The id comes from the table's identity counter; after the round trip the counter
			// must stand at 2, so it survives save and load.
			Helpers.Insert(subs, "id", subs.GetIdentity(), "title", "feed", "credentials", false);
			string dir = Helpers.TempDir() + "/";
			db.Save(dir + "database.bin");
			db.SaveXML(dir + "database.xml");
			// The directory is passed with its trailing slash, as all callers here do.
			db.SaveRecords(dir);

			Database loaded = Database.Load(dir + "database.bin");
			// True here because the saved Subscriptions records are found; the next test shows the
			// false case.
			Assert.True(loaded.LoadRecords(dir));
			Record rec = (Record)loaded.GetTable("Subscriptions").GetRecords()[0];
			Assert.Equal("feed", rec.Values["title"]);
			Assert.Equal(2, loaded.GetTable("Subscriptions").GetIdentity());
			Assert.Equal(4, Database.LoadXML(dir + "database.xml").Tables.Count);
		}

		[Fact]
		public void LoadRecordsTellsAFirstRunByTheMissingSubscriptionsAndStartsAnUnreadableTableAfresh()
		{
			// The fresh temp directory holds only an Items.bin that is not a record file, and no
			// Subscriptions file.
			string dir = Helpers.TempDir() + "/";
			File.WriteAllText(dir + "Items.bin", "not records");
			Database db = Helpers.NewDatabase();
			Assert.False(db.LoadRecords(dir));
			// The unreadable Items table was started empty, so a single insert leaves exactly one
			// record.
			Helpers.Insert(db.GetTable("Items"), "id", 1, "title", "t1");
			Assert.Single(db.GetTable("Items").GetRecords());
			File.Delete(dir + "Items.bin");
		}

		[Fact]
		public void TheSqlHelpersLetAFailureReachTheCaller()
		{
			// there is no SQL Server here, so the stored procedure fails
			Assert.ThrowsAny<Exception>(() => dbUtils.RunSp("sp_markRssItemRead", new System.Data.SqlClient.SqlParameter[0]));
		}

		[Fact]
		public void AndKeepsWhatBothSidesMatch()
		{
			Table items = TwoItems();
			Assert.Single(Run(items, "title", "t1", LogicCode.And, "link", "l1"));
			Assert.Empty(Run(items, "title", "t1", LogicCode.And, "link", "l2"));
			// items read last first leave the index of the read column out of id order
			Helpers.Insert(items, "id", 3, "subId", 2, "title", "t3", "link", "l3");
			// Queries the read column once while no record has it set; the updates below then mark
			// ids 2, 1 and 3 in that order.
			Run(items, "read", true);
			foreach (int id in new[] { 2, 1, 3 })
				items.UpdateRecord((Record)Run(items, "id", id)[0], new System.Collections.Specialized.ListDictionary { { "read", true } });
			// All three records are read, but only ids 1 and 2 have subId 1, so the And must give
			// 2 whatever order the read matches come in.
			Assert.Equal(2, Run(items, "read", true, LogicCode.And, "subId", 1).Count);
		}

		[Fact]
		public void OrGivesTheRecordsOfEitherSideOnce()
		{
			Table items = TwoItems();
			// t1 matches record 1 and l2 matches record 2, so the result holds both.
			Assert.Equal(2, Run(items, "title", "t1", LogicCode.Or, "link", "l2").Count);
			// Both sides match record 1, and it counts once.
			Assert.Single(Run(items, "title", "t1", LogicCode.Or, "link", "l1"));
			Assert.Empty(Run(items, "title", "none", LogicCode.Or, "link", "none"));
		}

		[Fact]
		public void ASortedSelectLeavesTheTableAsItWas()
		{
			Table items = Helpers.NewDatabase().GetTable("Items");
			foreach (int id in new[] { 1, 2, 3 })
				Helpers.Insert(items, "id", id, "subId", 1, "pubDate", new DateTime(2024, 1, 4 - id), "read", false);
			Query sorted = new Query(items);
			sorted.AddExpression("subId", OpCode.Equals, 1);
			sorted.sortBy = "pubDate";
			sorted.Run();
			// After the sorted run, an unsorted And query must still find all three unread records
			// of subscription 1.
			Assert.Equal(3, Run(items, "subId", 1, LogicCode.And, "read", false).Count);
		}

		[Fact]
		public void DeleteQueryRemovesTheMatchedRecords()
		{
			Table items = TwoItems();
			Query q = new Query(items);
			q.AddExpression("title", OpCode.Equals, "t1");
			q.OperationType = OpType.Delete;
			// A Delete query returns null instead of a list and removes t1, which leaves only t2.
			Assert.Null(q.Run());
			Assert.Single(items.GetRecords());
			Assert.Empty(Run(items, "title", "t1"));
		}

		[Fact]
		public void SelectSortsByTheColumnInEitherOrder()
		{
			Table items = Helpers.NewDatabase().GetTable("Items");
			foreach (int day in new[] { 2, 3, 1 })
				Helpers.Insert(items, "id", day, "subId", 1, "pubDate", new DateTime(2024, 1, day));
			Query q = new Query(items);
			q.sortBy = "pubDate";
			q.sortOrder = SortOrder.Descending;
			ArrayList list = q.Run();
			Assert.Equal(new object[] { 3, 2, 1 }, new[] { ((Record)list[0]).Values["id"], ((Record)list[1]).Values["id"], ((Record)list[2]).Values["id"] });
		}

		[Fact]
		public void PurgeKeepsTheNewestItems()
		{
			Table items = Helpers.NewDatabase().GetTable("Items");
			for (int day = 1; day <= 10; day++)
				Helpers.Insert(items, "id", day, "subId", 7, "pubDate", new DateTime(2024, 1, day), "read", false);
			// The subscription carries only the id 7 that ties it to the ten items and an item
			// count of 2.
			rssSubscription sub = new rssSubscription();
			sub.m_id = 7;
			sub.iItemCount = 2;
			sub.Purge();
			ArrayList days = new ArrayList();
			foreach (Record r in items.GetRecords())
				days.Add(((DateTime)r.Values["pubDate"]).Day);
			days.Sort();
			// Days 4 to 10 remain, seven items, so the three oldest are removed.
			Assert.Equal(new ArrayList { 4, 5, 6, 7, 8, 9, 10 }, days);
		}
	}

	public class UtilsTests
	{
		[Fact]
		public void TidyRepairsXmlThatIsNotWellFormed()
		{
			// The item's title is never closed, so this string is not well-formed XML.
			string broken = "<rss version=\"2.0\"><channel><title>News</title><item><title>One</item></channel></rss>";
			XmlDocument doc = new XmlDocument();
			// The repaired string loads into XmlDocument, keeps the channel title and still holds
			// an item title.
			doc.LoadXml(Utils.TidyXMLString2String(broken));
			Assert.Equal("News", doc.SelectSingleNode("/rss/channel/title").InnerText);
			Assert.NotNull(doc.SelectSingleNode("/rss/channel/item/title"));
			// tidy keeps long lines whole
			string title = new string('t', 100);
			Assert.Contains("<title>" + title + "</title>", Utils.TidyXMLString2String("<rss><title>" + title + "</title></rss>"));

			// The file variant must give the same repair and keep the root's version attribute.
			string file = Path.GetTempFileName();
			File.WriteAllText(file, broken);
			doc.LoadXml(Utils.TidyXMLFile2String(file));
			Assert.Equal("2.0", doc.DocumentElement.GetAttribute("version"));
		}

		[Fact]
		public void DiffTextFilesMarksTheChangedLines()
		{
			// Only the line that differs is wrapped, with its text from the first argument ("b",
			// not "x"); identical texts give an empty string.
			Assert.Equal("<span class='changed'>b</span>", Utils.DiffTextFiles("a\nb\nc", "a\nx\nc"));
			Assert.Equal("", Utils.DiffTextFiles("a\nb", "a\nb"));
		}

		[Fact]
		public void TextHelpers()
		{
			// HTML2Text drops the tags and turns &nbsp; into a space, while StripHTML drops the
			// tags but keeps the entity; text without tags comes back unchanged.
			Assert.Equal("Hello bold world", Utils.HTML2Text("<p>Hello <b>bold</b>&nbsp;world</p>"));
			Assert.Equal("Hello&nbsp;world", Utils.StripHTML("<p>Hello&nbsp;world</p>"));
			Assert.Equal("plain text", Utils.StripHTML("plain text"));
			// ReDimension returns an object that is cast back; it keeps "a" and fills the new slot
			// with null.
			string[] grown = (string[])Utils.ReDimension(new[] { "a" }, 2);
			Assert.Equal(new[] { "a", null }, grown);
		}
	}
}
