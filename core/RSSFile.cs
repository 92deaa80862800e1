using System;
using System.Xml.Serialization;
using System.Xml;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using System.Net;


namespace workingTitle
{
	/// <summary>
	/// Enclosure class for RSS items
	/// </summary>
	public class Enclosure
	{
		public string url;
		public string length;
		public string type;
	}

	/// <summary>
	/// Category class for cataloguing RSS items
	/// </summary>
	public class Category
	{
		[XmlAttribute]
		public string domain;

		[XmlText]
		public string category;
	}

	/// <summary>
	/// Source class to attribute feed items to their origin
	/// </summary>
	public class Source
	{
		[XmlAttribute]
		public string url;

		[XmlText]
		public string source;
	}

	/// <summary>
	/// Image class to hold the channel image
	/// </summary>
	public class Image
	{
		public string url;
		public string title;
		public string link;
		public string width;
		public string height;
		public string description;
	}

	/// <summary>
	/// Channel class to hold general information about an RSS feed
	/// </summary>
	public class Channel
	{
		public string	  title		  = null;			
		public string	  link		  = null;
		public string	  description = null;
		public string	  language	  = null;

		public string	  copyright			= null;
		public string	  managingEditor	= null;
		public string     webMaster			= null;
		public string     pubDate			= null;
		public string	  lastBuildDate		= null;
		public Category	  category			= null;
		public string	  generator			= null;
		public string     docs				= null;
		public string     cloud				= null;
		public string     ttl				= null;

		public Image      image				= null;

		public string	  textInput			= null;
		public string	  skipHours			= null;
		public string	  skipDays			= null;

		[XmlElement("item")]
		public Item[]     items;

		public Channel()
		{
			items = new Item[0];
			image = new Image();
		}
		/// <summary>
		/// AddItem adds a null element to the array so that we can store the newly parsed Item within it.
		/// </summary>
		/// <param name="item"></param>
		public void AddItem(Item item)
		{
			// Create a new memory block for the array (existing size + 1)
			items = (Item[])Utils.ReDimension(items, items.Length + 1);

			// Insert the new information. Our redim operation added an element so the .length
			// will actually point to the element after the last valid item element
			// so we need to offet the array length by -1
			items[items.Length - 1] = item;
		}

		/// <summary>
		/// Clones channel information
		/// </summary>
		/// <param name="channel"></param>
		public void CopyTo(Channel channel)
		{
			channel.category			= category;
			channel.cloud				= cloud;
			channel.copyright			= copyright;
			channel.description			= description;
			channel.docs				= docs;
			channel.generator			= generator;
			channel.language			= language;
			channel.lastBuildDate		= lastBuildDate;
			channel.link				= link;
			channel.managingEditor		= managingEditor;
			channel.pubDate				= pubDate;
			channel.skipDays			= skipDays;
			channel.skipHours			= skipHours;
			channel.title				= title;
			channel.ttl					= ttl;
			channel.webMaster			= webMaster;

			channel.image.description	= image.description;
			channel.image.height		= image.height;
			channel.image.link			= image.link;
			channel.image.title			= image.title;
			channel.image.width			= image.width;
			channel.image.url			= image.url;
		}
	}

	/// <summary>
	/// Item class for RSS item
	/// </summary>
	public class Item
	{
		public string title;
		public string link;
		public string description;
		public string author;
		public Category category;
		public string comments;
		public Enclosure enclosure;
		public string guid;
		public string pubDate;
		public Source source;
	}

	/// <summary>
	/// The meatiest class in the file, this will let us create an instance of the
	/// RSS data for reasonably easy access to all the properties
	/// </summary>
	[XmlRoot("rss")]
	public class RSSFile
	{
		/// <attribute name="version">RSS version</attribute>
		[XmlAttribute("version")]
		public string version;

		/// <object name="channel">channel object</object>
		[XmlElement]
		public Channel channel;

		public string url          = null;
		public string username     = null;
		public string password     = null;

		// Reader used to parse the downloaded feed
		private System.Xml.XmlTextReader xtrRss = null;

		// This stores the ETag header sent back from the webserver
		public string eTag         = null;
		public bool AutoDiscovery  = false;
		public bool Credentials    = false;

		/// <summary>
		/// Creates an empty feed with a new channel
		/// </summary>
		public RSSFile()
		{
			channel = new Channel();
		}

		/// <summary>
		/// This static method will create an instance of the RSSFile and return it to the caller
		/// loaded with the contents of the RSS feed
		/// </summary>
		/// <param name="strUrl">Fully qualified path/filename or Url to load</param>
		/// <returns></returns>
		public static RSSFile CreateInstance(string strUrl)
		{
			XmlSerializer serializer = new XmlSerializer(typeof (RSSFile));
			serializer.UnknownNode+= new XmlNodeEventHandler(serializer_UnknownNode); 
			serializer.UnknownAttribute+= new XmlAttributeEventHandler(serializer_UnknownAttribute); 
			
			XmlTextReader xmlTextReader;

			try
			{
				xmlTextReader = new XmlTextReader(strUrl);
				xmlTextReader.XmlResolver = null;
			} 
			catch (Exception e)
			{
				System.Console.WriteLine(e.Message);
				return null;
			}

			RSSFile rss;
			try
			{
				try
				{
					rss = (RSSFile)serializer.Deserialize(xmlTextReader);
				} 
				catch (Exception e)
				{
					System.Console.WriteLine(e.Message);
					return null;
				}
			}
			finally
			{
				xmlTextReader.Close();
			}
			 
			return rss;
		}

		/// <summary>
		/// Save the current object out to xml
		/// </summary>
		/// <param name="strFileName">Filename to save to</param>
		public void Save(string strFileName)
		{
			XmlSerializer serializer = new XmlSerializer(typeof (RSSFile));

			TextWriter writer = new StreamWriter(strFileName);
			serializer.Serialize(writer, this);
			writer.Close();
		}

		/// <summary>
		/// Method to cater to any currently undefined nodes in the feed
		/// We could use this method to take a quick peek at a feed and find out
		/// if their are any new headings to log etc.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected static void serializer_UnknownNode(object sender, XmlNodeEventArgs e)
		{
			Console.WriteLine("Unknown Node:"+e.Name+"\t"+ e.Text);
		}

		/// <summary>
		/// Method to cater to any currently undefined attributes in the feed
		/// We could use this method to take a quick peek at a feed and find out
		/// if their are any new headings to log etc.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected static void serializer_UnknownAttribute(object sender, XmlAttributeEventArgs e)
		{
			System.Xml.XmlAttribute attr = e.Attr;
			Console.WriteLine("Unknown attribute " + attr.Name + "='" + attr.Value + "'");
		}
		/// <summary>
		/// This method is used to specify the title of the RSSFile object
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return channel.title;
		}

		public Stream GetStream(string sPath)
		{
			HttpWebRequest			request = null;
			HttpWebResponse			response = null;

            request = (HttpWebRequest)WebRequest.Create(sPath);
            request.UserAgent = "Vox Lite(" + Application.ProductVersion + ")";
			if(eTag != null)
			{
				request.Headers["If-None-Match"] = eTag;
			}
			if(Credentials)
			{
				NetworkCredential nc		= new NetworkCredential(username, password);
				request.Credentials			= nc;
				request.PreAuthenticate     = true;
			}
			response = (HttpWebResponse) request.GetResponse();

			Stream stm = response.GetResponseStream();
			eTag	   = response.Headers["ETag"];

			try
			{
				if (!stm.CanSeek)
				{
					MemoryStream memStream = new MemoryStream();
					byte [] buf = new byte[4096];
					int read;
					while ((read = stm.Read(buf, 0, buf.Length)) != 0)
						memStream.Write(buf, 0, read);

					stm = memStream;
				}
			}
			finally
			{
				response.Close();
			}
			return stm;
		}

		public Encoding GetEncoding(Stream stream)
		{
			TextReader tr = new StreamReader(stream);
			string xmlProcessingInstruction = tr.ReadLine();
			
			if (xmlProcessingInstruction != null)
			{
				Match m = Regex.Match(xmlProcessingInstruction, @"encoding\s*=\s*[""']?([^'"" >]+?)[ '""]");
				if (m.Success)
				{
					string enc = m.Groups[1].Value;
					enc = enc.Replace("encoding=", "");
					enc = enc.Replace("\"", "");
					enc = enc.Replace("'", "");
					return System.Text.Encoding.GetEncoding(enc);
				}
				else 
				{
					try
					{
						return System.Text.Encoding.UTF8;
					}
					catch (System.ArgumentException)
					{
						return System.Text.Encoding.Default;
					}
				}
			}
			else
			{
				return null;
			}
		}
		/// <summary>
		/// Load method will go and fetch the RSS feed from the provided uri
		/// It then parses the feed into our object model
		/// </summary>
		/// <param name="sPath">Uri to fetch RSS from</param>
		/// <returns></returns>
		public bool Load(string sPath)
		{
			bool fReturn		= false;
			url					= sPath;

			try
			{
				TextReader sr;
				Stream stm			= GetStream(sPath);

				stm.Seek(0, System.IO.SeekOrigin.Begin);
				Encoding enc		= GetEncoding(stm);
				stm.Seek(0, System.IO.SeekOrigin.Begin);

				if(enc == null)
				{
					sr = new StreamReader(stm);
				}
				else
				{
					sr = new StreamReader(stm, enc);
				}

				string contentFromUrl = sr.ReadToEnd();

				if (AutoDiscovery == true)
				{
					Match m = Regex.Match(contentFromUrl, @"rel=.*(?=alternate)(.|\n)*?>");

					if (m.Success)
					{
						m = Regex.Match(m.Value, @"http://[^""]*");
						if (m.Success)
						{
							stm				= GetStream(m.Value);
							stm.Seek(0, System.IO.SeekOrigin.Begin);
							enc				= GetEncoding(stm);
							stm.Seek(0, System.IO.SeekOrigin.Begin);

							if(enc == null)
							{
								sr = new StreamReader(stm);
							}
							else
							{
								sr = new StreamReader(stm, enc);
							}

							contentFromUrl	= sr.ReadToEnd();
							url			= m.Value;
						}
						else
						{
							xtrRss = null;
						}
					}
					else
					{
						xtrRss = null;
					}
				}

				string TidyXMLString = Utils.TidyXMLString2String(contentFromUrl);
				if (TidyXMLString != null)
				{
					StringReader sr2String = new StringReader(TidyXMLString);
					xtrRss = new XmlTextReader(sr2String);

				}
				else
				{
					stm.Seek(0, System.IO.SeekOrigin.Begin);
					xtrRss = new XmlTextReader(stm);
				}

				xtrRss.WhitespaceHandling = WhitespaceHandling.None;
				xtrRss.XmlResolver = null;

				if ((xtrRss != null) && (xtrRss.ReadState == ReadState.Initial))
				{
					fReturn = ProcessContent();
					xtrRss.Close();
				}
			}
			catch (System.Net.WebException e)
			{
				switch(e.Message)
				{
					case "The remote server returned an error: (401) Unauthorized.":
						MessageBox.Show("You are not authorized to access this resource, you may need to enter a username and password.");
						break;
				}
				return fReturn;
			}
			catch (Exception)
			{
				return fReturn;
			}
			return fReturn;
		}


		/// <summary>
		/// Checks the loaded document for an rss or rdf:RDF root element and
		/// processes the channel and item elements it contains
		/// </summary>
		/// <returns>false if the document is not a valid feed</returns>
		private bool ProcessContent()
		{
			// This flag gets set to true when we've
			// found all we're looking for
			bool fFinished		= false;

			bool fValid			= true;

			try
			{
				// Ok, know we have a valid stream that we can read, we can scan it
				// for the initial <rss> element. If we can't find it then the doc
				// is obviously invalid
				if (xtrRss.IsStartElement("rss") || xtrRss.IsStartElement("rdf:RDF"))
				{
					version = xtrRss.GetAttribute("version");

					// Ok, we've found our <rss> tag so now let's process it for all it's worth
					while(!xtrRss.EOF && !fFinished)
					{
						xtrRss.Read();

						// Work our way through the various elements of our document
						switch (xtrRss.NodeType)
						{
							case XmlNodeType.Element:
							{
								switch (xtrRss.Name)
								{
									case(@"channel"):
																	
										Console.WriteLine("Start Channel Processing...");
										ProcessChannel();
										Console.WriteLine("End Channel Processing...");										
										break;

									case(@"item"):
										ProcessItem();
										break;
								}
								break;
							}
						}
					}
				}
				else
				{
					fValid = false;
				}
			}
			catch (Exception)
			{
				fValid = false;
			}

			return fValid;
		}

		/// <summary>
		/// Even though I could use XPATH to get this information, I wouldn't reduce much code
		/// and I'd have two passes over the xml for an item
		/// </summary>
		private void ProcessChannel()
		{
			bool fFinished				= false;
			bool fIgnoreCurrentElement	= false;
			
			while(!xtrRss.EOF && !fFinished)
			{
				if (fIgnoreCurrentElement)
				{
					xtrRss.Skip();
					fIgnoreCurrentElement = false;
				}
				else
				{
					xtrRss.Read();
				}

				switch (xtrRss.NodeType)
				{

					case	XmlNodeType.Element:
							switch(xtrRss.Name)
							{
								case(@"title"):
									channel.title = xtrRss.ReadString();
									break;

								case(@"link"):
									channel.link = xtrRss.ReadString();
									break;

								case(@"description"):
									channel.description = xtrRss.ReadString();
									break;

								case(@"language"):
									channel.language = xtrRss.ReadString();
									break;

								case(@"image"):
									ProcessImage();
									break;

								case(@"item"):
									Console.WriteLine("Start Item processing...");
									ProcessItem();
									Console.WriteLine("End Item Processing.");

									break;

								default:
									fIgnoreCurrentElement = true;
									break;
							}
							break;

					case	XmlNodeType.EndElement:
							switch(xtrRss.Name)
							{
								case(@"channel"):
									fFinished=true;
									break;
							}
							break;
				}
			}
		}

		/// <summary>
		/// This method will step through the document processing image elements it encounters
		/// into the object model
		/// </summary>
		private void ProcessImage()
		{
			bool fFinished=false;

			while(!xtrRss.EOF && !fFinished)
			{
				xtrRss.Read();
				switch (xtrRss.NodeType)
				{

					case	XmlNodeType.Element:
						switch(xtrRss.Name)
						{
							case(@"url"):
								channel.image.url = xtrRss.ReadString();
								break;

							case(@"title"):
								channel.image.title = xtrRss.ReadString();
								break;

							case(@"link"):
								channel.image.link = xtrRss.ReadString();
								break;

							case(@"width"):
								channel.image.width = xtrRss.ReadElementString();
								break;

							case(@"height"):
								channel.image.height = xtrRss.ReadElementString();
								break;

							case(@"description"):
								channel.image.description = xtrRss.ReadElementString();
								break;
						}
						break;

					case	XmlNodeType.EndElement:
						switch(xtrRss.Name)
						{
							case(@"image"):
								fFinished=true;
								break;
						}
						break;
				}
			}
		}
		private void ProcessItem()
		{
			Item item = new Item();
			bool fFinished=false;

			while(!xtrRss.EOF && !fFinished)
			{
				xtrRss.Read();
				switch (xtrRss.NodeType)
				{

					case	XmlNodeType.Element:
						Console.WriteLine(xtrRss.Prefix);

						switch(xtrRss.Prefix)
						{
							case "dc":
								switch(xtrRss.LocalName)
								{
									case("date"):
										item.pubDate = xtrRss.ReadString();	
										break;
								}								
								break;
							
							case "content":
								switch(xtrRss.LocalName)
								{
									case("encoded"):
										xtrRss.MoveToContent();
										item.description = System.Web.HttpUtility.HtmlEncode(xtrRss.ReadString());
										break;
								}
								break;
							
							default:
								switch(xtrRss.Name)
								{
									case(@"title"):
										item.title = xtrRss.ReadString();
										break;

									case(@"link"):
										item.link = xtrRss.ReadString();
										break;

									case(@"description"):
										xtrRss.MoveToContent();
										item.description = System.Web.HttpUtility.HtmlEncode(xtrRss.ReadString());
										break;

									case("body"):
										xtrRss.MoveToContent();
										item.description = System.Web.HttpUtility.HtmlEncode(xtrRss.ReadString());
										break;
									case("enclosure"):
										ProcessEnclosure(item);
										break;

									case(@"guid"):
										item.guid = xtrRss.ReadString();
										break;

									case(@"pubDate"):
										item.pubDate = xtrRss.ReadString();
										break;

									case(@"comments"):
										item.comments = xtrRss.ReadString();
										break;

									case(@"source"):
										item.source = new Source();
										item.source.url = xtrRss.GetAttribute("url");
										item.source.source = xtrRss.ReadString();
										break;
								}
						break;
						}
						break;

					case	XmlNodeType.EndElement:
						switch(xtrRss.Name)
						{
							case(@"item"):
								fFinished=true;
								break;
						}
						break;


				}
			}
			channel.AddItem(item);
		}
		private void ProcessEnclosure(Item item)
		{
			item.enclosure = new Enclosure();
			item.enclosure.url = xtrRss.GetAttribute("url");
			item.enclosure.length = xtrRss.GetAttribute("length");
			item.enclosure.type = xtrRss.GetAttribute("type");
		}
	}
}
