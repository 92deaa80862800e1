/*
 * Aggregator downloads every subscribed feed on a thread-pool thread, updates each subscription's
 * row, and stores items not already in the Items table. It raises Processed after each feed, then
 * FinishedAgg with the total of new items. _bRunning ignores further AggregateFeeds calls while a
 * run is active. ProcessSubscription can also be called directly with an already loaded file and a
 * tree node to refresh one feed; events from a background run arrive on the worker thread.
 */
using System;
using System.Web;
using System.Collections;
using System.Collections.Specialized;
using System.Threading;
using System.Xml;

namespace workingTitle
{
	public class ProcessedEventArgs
	{
		public object subscription;
		/// <summary>
		/// Carries the updateHeader value that ProcessSubscription was called with.
		/// </summary>
		public bool newSub;
		public ContentTreeNode node;

		public ProcessedEventArgs(object subscription, bool newSub, ContentTreeNode node)
		{
			this.subscription = subscription;
			this.newSub = newSub;
			this.node = node;
		}
	}

	public class FinishedAggEventArgs
	{	
		/// <summary>
		/// Sum of new items inserted across all feeds in one run.
		/// </summary>
		public int count;
		public FinishedAggEventArgs(int count)
		{
			this.count = count;
		}
	}

	public delegate void ProcessedEventHandler(object sender, ProcessedEventArgs e);

	public delegate void FinishedAggEventHandler(object sender, FinishedAggEventArgs e);

	/// <summary>
	/// Downloads subscribed feeds and stores their items.
	/// </summary>
	class Aggregator
	{  	
		public event ProcessedEventHandler Processed;
		public event FinishedAggEventHandler FinishedAgg;
		
		/// <summary>
		/// When set, the next run also refreshes the channel title and link of every feed;
		/// ProcessSubscriptions clears it at the end of the run.
		/// </summary>
		public bool _bRefreshHeaderDetails;
		/// <summary>
		/// Set when a run is queued and cleared only at the end of ProcessSubscriptions.
		/// </summary>
		private bool _bRunning;
		
		/// <summary>
		/// background thread stuff... 
		/// </summary>
		public Aggregator() 
		{
			_bRunning = false;
		}

		public void AggregateFeeds(rssSubscriptions subscriptions)
		{
			if (_bRunning == false)
			{
				_bRunning = true;
				WaitCallback cb = new WaitCallback(ProcessSubscriptions);
				// The subscriptions object is passed as the work item's state and cast back in
				// ProcessSubscriptions.
				ThreadPool.QueueUserWorkItem(cb,subscriptions);
			}
		}

		public void ProcessSubscriptions(object obj)
		{
			int total = 0;

			rssSubscriptions subscriptions = (rssSubscriptions) obj;

			try
			{
				int i;
				// a copy, since the window's thread may add subscriptions during the run
				foreach(rssSubscription sub in subscriptions.subscriptions.ToArray())
				{
					i = ProcessSubscription(sub,null,false,null);
					// A result of -1 marks a feed that failed to load and adds nothing; results 3,
					// -1 and 2 give a total of 5.
					if (i!=-1) {total+=i;}
				}
			}
			catch (Exception) 
			{
			}
			{				
				// This is a plain block, not a finally, so it runs after the loop or after a
				// caught exception; an exception ends the loop, and later feeds wait for the next
				// run.
				FinishedAggEventArgs e = new FinishedAggEventArgs(total);
				FinishedAgg(this,e);
				_bRefreshHeaderDetails = false;
				_bRunning = false;
			}
		}
		/// <summary>
		/// Returns the number of items inserted, or -1 if the download fails. If rssFile is given,
		/// the download, credentials and eTag sent are all skipped.
		/// </summary>
		public int ProcessSubscription(rssSubscription sub, ContentTreeNode node,bool updateHeader,RSSFile rssFile)
		{ //returns the number of new items
			Record record;
			Table table;
			Query query;
			ListDictionary values;
			ArrayList results;
			int count=0;
			int newItemCount = 0;

			Table itemTable = dbUtils.Database.GetTable("Items");
			RSSFile file;
			if (rssFile ==null)  
			{
				file = new RSSFile();
				if (sub.credentials == true) {file.Credentials = true;file.username = sub.username;file.password = sub.password;}
				if (updateHeader == true) { file.AutoDiscovery = true; }	
				// The stored eTag goes to the loader, and whatever eTag the loader ends with is
				// copied back to sub below.
				file.eTag = sub.eTag;
				// On failure, it returns before any database write and without raising Processed.
				if (file.Load(sub.m_XmlUrl) == false) { return -1; }
			} 
			else
			{
				//should be used for subscritions screen only
				file = rssFile;
			}

			//update a few things
			if (updateHeader || _bRefreshHeaderDetails)
			{  
				//update channel title
				sub.m_channel.title = file.channel.title;
				sub.m_channel.link = file.channel.link;
				sub.m_channel.description = file.channel.description;
	
				table = dbUtils.Database.GetTable("Subscriptions");
				query = new Query(table);
				query.OperationType = OpType.Select;
				query.AddExpression("id",OpCode.Equals,sub.m_id);
				results = query.Run();
				if (results != null && results.Count > 0)
				{
					record =(Record) results[0];
					values = new ListDictionary();
					values.Add("title",file.channel.title);
					values.Add("link",file.channel.link);
					values.Add("description",file.channel.description);
					table.UpdateRecord(record,values);
				}

				if (node != null)
				{
					((PersonalTreeView)node.TreeView).UpdateTitle(file.channel.title,node);
				}
			}

			//update item counts
			table = dbUtils.Database.GetTable("Subscriptions");
			query = new Query(table);
			query.OperationType = OpType.Select;
			query.AddExpression("id",OpCode.Equals,sub.m_id);
			results = query.Run();
			if (results != null && results.Count > 0)
			{
				record =(Record) results[0];
				values = new ListDictionary();
				// Stores the total number of items in the downloaded feed, not the number of new
				// ones.
				values.Add("item_count", file.channel.items.GetLength(0));
				table.UpdateRecord(record,values);
			}


			//update eTag
			sub.eTag = file.eTag;

			//we have our feed, now insert items if they are new
			foreach(Item item in file.channel.items)
			{
				count++;
				values = new ListDictionary();
				// An item with no title takes its description, with HTML entities decoded and
				// converted to plain text.
				if (item.title == null) { item.title = Utils.HTML2Text(HttpUtility.HtmlDecode(item.description)); }
				values.Add("id",itemTable.GetIdentity());
				values.Add("subId",sub.m_id);
				values.Add("title",item.title);
				values.Add("link",item.link);
				values.Add("description",item.description); 
				values.Add("comments",item.comments);
				values.Add("guid",item.guid);
					
				if (item.source != null)
				{
					values.Add("source",item.source.source);
					values.Add("sourceUrl",item.source.url);
				}

				if (item.pubDate != null)
				{
					try {
						// DateTime.Parse is tried first, then XmlConvert for ISO 8601 forms; if
						// both fail, the time-based fallback is used.
						values.Add("pubDate",DateTime.Parse(item.pubDate));
					} catch {
					try {
						values.Add("pubDate",XmlConvert.ToDateTime(item.pubDate));
					} catch {
					values.Add("pubDate",DateTime.Now.AddSeconds(count * -1));
						} 
					}

				} else
				{ //shhhh getting clever here 
				// Items without a usable date get now minus count seconds: the first item gets 1
				// second ago, the third 3 seconds ago, so feed order survives a newest-first sort.
				values.Add("pubDate",DateTime.Now.AddSeconds(count * -1));
				}
				
				values.Add("read",false);
				values.Add("inclusionDate",DateTime.Now.Ticks);
	
				if (item.enclosure != null)
				{
					values.Add("enclosureUrl",item.enclosure.url);
					values.Add("enclosureDownloaded",false);
				}

				query = new Query(itemTable);
				// With a guid, an item is a duplicate if any stored item in any subscription has
				// the same guid.
				if (item.guid!=null)
				{
					query.OperationType = OpType.Select;
					query.AddExpression("guid",OpCode.Equals,item.guid);
					results = query.Run();
					if (results.Count == 0)
					{
						newItemCount++;
						itemTable.InsertRecord(values);
					}
				} 
				else
				{
					// Without a guid, a match on title OR link OR description in any subscription
					// counts as a duplicate; a field the item lacks is not compared.
					if (item.title != null) { query.AddExpression("title",OpCode.Equals,item.title); }
					if (item.link != null) { query.AddLogicOperator(LogicCode.Or); query.AddExpression("link",OpCode.Equals,item.link); }
					if (item.description != null) { query.AddLogicOperator(LogicCode.Or); query.AddExpression("description",OpCode.Equals,item.description); }
					results = query.Run();
					if (results.Count == 0) {
						newItemCount++; 
						itemTable.InsertRecord(values);
					}
						
				}
				

			}

			ProcessedEventArgs e = new ProcessedEventArgs(sub,updateHeader,node);
			// Raised for every feed that loads, even when no item was new.
			Processed(this,e);
			return newItemCount;
		}	  	
	}
}
