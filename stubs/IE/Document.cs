// Stand-in for Internet Explorer's control and its MSHTML document: the document, HtmlAgilityPack's tree behind the mshtml interfaces, drawn as plain lines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text.RegularExpressions;
using Screen = System.Windows.Forms.Screen;
using AxSHDocVw;
using HtmlAgilityPack;

namespace mshtml
{
	internal class Doc : HTMLDocument
	{
		const int Pad = 6;
		const string Blocks = "|html|body|div|p|table|tbody|thead|tfoot|tr|h1|h2|h3|h4|h5|h6|ul|ol|li|dl|dt|dd|pre|blockquote|center|form|hr|address|";
		static readonly StringFormat Fmt = new StringFormat(StringFormat.GenericTypographic) { FormatFlags = StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap };
		static readonly Graphics Measure = Graphics.FromImage(new Bitmap(1, 1));
		internal readonly AxWebBrowser B;
		internal readonly string Url;
		internal readonly HtmlNode Body;
		internal readonly object Proxy;
		internal readonly Window W;
		internal object UIHandler;
		internal int ScrollY;
		readonly HtmlDocument H = new HtmlDocument();
		readonly ConditionalWeakTable<HtmlNode, Node> wraps = new ConditionalWeakTable<HtmlNode, Node>();
		bool dirty = true;
		List<Line> lines;
		Dictionary<HtmlNode, int[]> spans;
		Font font, linkFont;
		int lh;

		internal Doc(AxWebBrowser b, string url, string html)
		{
			B = b;
			Url = url;
			H.LoadHtml(html);
			Body = H.DocumentNode.Descendants("body").FirstOrDefault();
			if (Body == null)
			{
				H.LoadHtml("<html><body>" + html + "</body></html>");
				Body = H.DocumentNode.Descendants("body").First();
			}
			W = new Window(this);
			Proxy = new DocProxy(this).GetTransparentProxy();
		}

		public IHTMLElement body => (IHTMLElement)Wrap(Body);
		public object frames => W;
		public IHTMLWindow2 parentWindow => W;
		public string title => HtmlEntity.DeEntitize(H.DocumentNode.Descendants("title").FirstOrDefault()?.InnerText ?? "").Trim();
		public object onclick { get; set; }
		public object onkeydown { get; set; }
		public object onkeyup { get; set; }
		public object onkeypress { get; set; }
		public object onmousedown { get; set; }

		/// <summary>
		/// Only Refresh does anything here, passing the page's URL to the browser's Load; every
		/// other command returns false without acting, unlike MSHTML, which carries out many
		/// command identifiers such as Bold or Copy.
		/// </summary>
		public bool execCommand(string cmdID, bool showUI, object value)
		{
			if (cmdID != "Refresh")
			{
				return false;
			}
			B.Load(Url);
			return true;
		}

		public IHTMLElementCollection getElementsByName(string v) => new Elems(H.DocumentNode.Descendants().Where(n => Match(n, v)).Select(n => (Element)Wrap(n)));
		public IHTMLElement getElementById(string v) => (IHTMLElement)Wrap(H.DocumentNode.Descendants().FirstOrDefault(n => Match(n, v)));

		// MSHTML finds by name or id, whatever the case
		internal static bool Match(HtmlNode n, string v)
		{
			return n.NodeType == HtmlNodeType.Element && (string.Equals(n.GetAttributeValue("name", null), v, StringComparison.OrdinalIgnoreCase)
				|| string.Equals(n.GetAttributeValue("id", null), v, StringComparison.OrdinalIgnoreCase));
		}

		// one wrapper per node, so the program can compare elements by reference
		internal Node Wrap(HtmlNode n)
		{
			if (n == null || n.NodeType == HtmlNodeType.Document)
			{
				return null;
			}
			return wraps.GetValue(n, k => k.NodeType == HtmlNodeType.Element ? new Element(this, k) : new Node(this, k));
		}

		internal static string Local(string url) => url.StartsWith("file:") ? new Uri(url).LocalPath : url.Replace('\\', Path.DirectorySeparatorChar);

		internal string Resolve(string href)
		{
			try
			{
				Uri u;
				// Mono takes "/path" for an absolute file name: it is relative to the page's site
				if (Uri.TryCreate(href, UriKind.Absolute, out u) && !href.StartsWith("/"))
				{
					return href;
				}
				return new Uri(Url.StartsWith("http") ? new Uri(Url) : new Uri(Path.GetFullPath(Local(Url))), href).AbsoluteUri;
			}
			catch (UriFormatException)
			{
				return href;
			}
		}

		// an empty value comes back null, as an empty BSTR does
		internal static string Css(HtmlNode n, string p)
		{
			foreach (string d in n.GetAttributeValue("style", "").Split(';'))
			{
				int i = d.IndexOf(':');
				if (i > 0 && d.Substring(0, i).Trim().Equals(p, StringComparison.OrdinalIgnoreCase))
				{
					string v = d.Substring(i + 1).Trim();
					return v == "" ? null : v;
				}
			}
			return null;
		}

		internal void SetCss(HtmlNode n, string p, string v)
		{
			List<string> l = n.GetAttributeValue("style", "").Split(';').Where(d => d.Trim() != "" && !d.Split(':')[0].Trim().Equals(p, StringComparison.OrdinalIgnoreCase)).ToList();
			if (!string.IsNullOrEmpty(v))
			{
				l.Add(p + ":" + v);
			}
			n.SetAttributeValue("style", string.Join(";", l));
			Changed();
		}

		internal void Changed()
		{
			dirty = true;
			B.Invalidate();
		}

		// sets window.event and calls the handler's DISPID 0 member, as MSHTML does
		internal void Fire(object handler, string type, HtmlNode src, int button, int key)
		{
			MethodInfo m = handler?.GetType().GetMethods().FirstOrDefault(x => x.GetCustomAttributes(typeof(DispIdAttribute), true).Any(a => ((DispIdAttribute)a).Value == 0));
			if (m == null)
			{
				return;
			}
			IHTMLEventObj old = W.Event;
			W.Event = new EventObj { type = type, srcElement = (IHTMLElement)Wrap(src), button = button, keyCode = key };
			try
			{
				m.Invoke(handler, null);
			}
			catch (TargetInvocationException e)
			{
				// MSHTML ignores what a handler returns, failures included
				Console.Error.WriteLine(e.InnerException);
			}
			W.Event = old;
		}

		internal void ScrollTo(int y)
		{
			y = Math.Max(0, Math.Min(y, Height(Body) - B.ClientSize.Height));
			if (y != ScrollY)
			{
				ScrollY = y;
				B.Invalidate();
				Fire(W.onscroll, "scroll", null, 0, 0);
			}
		}

		internal int Top(HtmlNode n)
		{
			int[] s;
			Layout();
			return spans.TryGetValue(n, out s) ? Pad + s[0] * lh : 0;
		}

		internal int Height(HtmlNode n)
		{
			int[] s;
			Layout();
			return spans.TryGetValue(n, out s) ? Math.Max(0, s[1] - s[0] + 1) * lh + (n == Body ? 2 * Pad : 0) : 0;
		}

		internal HtmlNode Hit(Point p)
		{
			Layout();
			int y = p.Y + ScrollY - Pad;
			if (y < 0 || y / lh >= lines.Count)
			{
				return Body;
			}
			Line l = lines[y / lh];
			Run r = l.Runs.FirstOrDefault(x => p.X - Pad >= x.X && p.X - Pad < x.X + x.W);
			return r != null ? r.El : l.Owner;
		}

		// one line per block element, in the body's font size; hidden elements are left out
		void Layout()
		{
			if (!dirty)
			{
				return;
			}
			dirty = false;
			// Only the body's inline font-size keywords x-small, small, large and x-large change
			// the size, and they apply to the whole page; any other value, a CSS length included,
			// gives 12 points, whereas MSHTML honours any CSS font size on any element.
			float pt;
			switch (Css(Body, "font-size"))
			{
				case "x-small": pt = 7.5f; break;
				case "small": pt = 10; break;
				case "large": pt = 13.5f; break;
				case "x-large": pt = 18; break;
				default: pt = 12; break;
			}
			font?.Dispose();
			linkFont?.Dispose();
			font = new Font(FontFamily.GenericSansSerif, pt * B.Zoom);
			linkFont = new Font(font, FontStyle.Underline);
			lh = font.Height;
			// Text never wraps and there is no box model: a block's height is its count of lines
			// times the font height, and offsetTop and offsetHeight come from that count, unlike
			// MSHTML's CSS layout.
			lines = new List<Line> { new Line { Owner = Body } };
			spans = new Dictionary<HtmlNode, int[]>();
			Walk(Body, false);
			spans[Body] = new[] { 0, End() };
		}

		void Walk(HtmlNode n, bool link)
		{
			foreach (HtmlNode c in n.ChildNodes)
			{
				Line cur = lines[lines.Count - 1];
				string tag = c.Name;
				if (c.NodeType == HtmlNodeType.Text)
				{
					string t = Regex.Replace(HtmlEntity.DeEntitize(c.InnerText), @"\s+", " ");
					if (cur.Runs.Count == 0 || cur.Runs[cur.Runs.Count - 1].Text?.EndsWith(" ") == true)
					{
						t = t.TrimStart();
					}
					if (t != "")
					{
						Add(cur, n, t, link);
					}
				}
				else if (c.NodeType == HtmlNodeType.Element && tag != "script" && tag != "style" && tag != "title" && Css(c, "display") != "none")
				{
					// Only an inline display:none hides an element, since stylesheets are not
					// read, and script elements are skipped without being run, unlike MSHTML.
					bool block = Blocks.Contains("|" + tag + "|");
					if (block)
					{
						Break(c);
					}
					int s = lines.Count - 1;
					// An image is never loaded: it takes one line height of width and is painted
					// as a gray square, where MSHTML shows the picture at its own size.
					if (tag == "img")
					{
						Add(lines[s], c, null, link);
					}
					else if (tag == "br")
					{
						lines.Add(new Line { Owner = n });
					}
					else if ((tag == "td" || tag == "th") && cur.Runs.Count > 0)
					{
						cur.X += lh;
					}
					Walk(c, link || tag == "a");
					if (block)
					{
						Break(n);
					}
					spans[c] = new[] { s, End() };
				}
			}
		}

		int End() => lines[lines.Count - 1].Runs.Count > 0 ? lines.Count - 1 : lines.Count - 2;

		void Break(HtmlNode owner)
		{
			Line cur = lines[lines.Count - 1];
			if (cur.Runs.Count > 0)
			{
				lines.Add(new Line { Owner = owner });
			}
			else
			{
				cur.Owner = owner;
			}
		}

		void Add(Line l, HtmlNode el, string t, bool link)
		{
			float w = t == null ? lh : Measure.MeasureString(t, link ? linkFont : font, PointF.Empty, Fmt).Width;
			l.Runs.Add(new Run { El = el, Text = t, X = l.X, W = w, Link = link });
			l.X += w;
		}

		// text, links in blue, images as boxes, and the borders the program sets
		internal void Paint(Graphics g)
		{
			Layout();
			ScrollY = Math.Max(0, Math.Min(ScrollY, Height(Body) - B.ClientSize.Height));
			for (int i = 0; i < lines.Count; i++)
			{
				int y = Pad + i * lh - ScrollY;
				if (y <= -lh || y >= B.Height)
				{
					continue;
				}
				foreach (Run r in lines[i].Runs)
				{
					if (r.Text == null)
					{
						g.DrawRectangle(Pens.Gray, Pad + r.X + 2, y + 2, lh - 5, lh - 5);
					}
					else
					{
						g.DrawString(r.Text, r.Link ? linkFont : font, r.Link ? Brushes.Blue : Brushes.Black, Pad + r.X, y, Fmt);
					}
				}
			}
			foreach (KeyValuePair<HtmlNode, int[]> s in spans)
			{
				// Only the last word of an inline border, read as a color name, and the word
				// dotted are used; widths and other styles come out as a one-pixel line, and the
				// box spans the control's width rather than the element's, unlike MSHTML.
				string[] b = (Css(s.Key, "border") ?? "").Split(' ');
				Color c = Color.FromName(b[b.Length - 1]);
				if (c.IsKnownColor && s.Value[1] >= s.Value[0])
				{
					using (Pen p = new Pen(c))
					{
						p.DashStyle = b.Contains("dotted") ? DashStyle.Dot : DashStyle.Solid;
						g.DrawRectangle(p, 2, Pad + s.Value[0] * lh - ScrollY - 1, B.ClientSize.Width - 5, (s.Value[1] - s.Value[0] + 1) * lh + 1);
					}
				}
			}
		}
	}

	internal class Line
	{
		internal List<Run> Runs = new List<Run>();
		internal HtmlNode Owner;
		internal float X;
	}

	internal class Run
	{
		internal HtmlNode El;
		internal string Text;
		internal float X, W;
		internal bool Link;
	}

	// childNodes and siblings include text nodes, which are not elements
	internal class Node : IHTMLDOMNode
	{
		internal readonly Doc D;
		internal readonly HtmlNode N;

		internal Node(Doc d, HtmlNode n)
		{
			D = d;
			N = n;
		}

		public object childNodes => new Kids { L = N.ChildNodes.Select(c => (object)D.Wrap(c)).ToList() };
		public IHTMLDOMNode previousSibling => D.Wrap(N.PreviousSibling);
		public IHTMLDOMNode nextSibling => D.Wrap(N.NextSibling);
		public IHTMLDOMNode parentNode => D.Wrap(N.ParentNode);
		public bool hasChildNodes() => N.HasChildNodes;
	}

	internal class Element : Node, IHTMLElement
	{
		internal Element(Doc d, HtmlNode n) : base(d, n)
		{
			style = new Style { D = d, N = n };
		}

		public IHTMLStyle style { get; }
		public IHTMLElement parentElement => N.ParentNode?.NodeType == HtmlNodeType.Element ? (IHTMLElement)D.Wrap(N.ParentNode) : null;
		public string tagName => N.Name.ToUpperInvariant();
		public string id => N.GetAttributeValue("id", "") == "" ? null : N.GetAttributeValue("id", "");
		public int offsetTop => D.Top(N);
		public int offsetHeight => D.Height(N);
		public object children => new Elems(N.ChildNodes.Where(c => c.NodeType == HtmlNodeType.Element).Select(c => (Element)D.Wrap(c)));

		// the body keeps the document, and so the handlers bound to it
		public string innerHTML
		{
			get { return N.InnerHtml; }
			set
			{
				N.InnerHtml = value;
				D.Changed();
			}
		}
	}

	internal class Style : IHTMLStyle
	{
		internal Doc D;
		internal HtmlNode N;
		public string display { get { return Doc.Css(N, "display"); } set { D.SetCss(N, "display", value); } }
		public string border { get { return Doc.Css(N, "border"); } set { D.SetCss(N, "border", value); } }
		public string fontSize { get { return Doc.Css(N, "font-size"); } set { D.SetCss(N, "font-size", value); } }
	}

	internal class Kids : IHTMLDOMChildrenCollection
	{
		internal List<object> L;
		public int length => L.Count;
		public object item(int index) => L[index];
	}

	internal class Elems : IHTMLElementCollection
	{
		readonly List<Element> l;

		internal Elems(IEnumerable<Element> e)
		{
			l = e.ToList();
		}

		public object item(object name, object index)
		{
			if (name is int)
			{
				return (int)name < l.Count ? l[(int)name] : null;
			}
			List<Element> m = l.Where(e => Doc.Match(e.N, (string)name)).ToList();
			int i = index is int ? (int)index : 0;
			return i < m.Count ? m[i] : null;
		}

		public IEnumerator GetEnumerator() => l.GetEnumerator();
	}

	internal class Window : IHTMLWindow2
	{
		readonly Doc D;
		internal IHTMLEventObj Event;

		internal Window(Doc d)
		{
			D = d;
		}

		public object onscroll { get; set; }
		public IHTMLScreen screen => new Scr();
		public IHTMLEventObj @event => Event;
		/// <summary>
		/// The x coordinate is ignored, so only vertical scrolling happens here, where MSHTML
		/// scrolls both ways.
		/// </summary>
		public void scrollTo(int x, int y) => D.ScrollTo(y);
	}

	internal class Scr : IHTMLScreen
	{
		public int height => Screen.PrimaryScreen.Bounds.Height;
	}

	internal class EventObj : IHTMLEventObj
	{
		public string type { get; set; }
		public IHTMLElement srcElement { get; set; }
		public int keyCode { get; set; }
		public int button { get; set; }
		public bool cancelBubble { get; set; }
	}

	// Answers any cast, as a COM object answers QueryInterface: the program's ICustomDoc included.
	internal class DocProxy : RealProxy, IRemotingTypeInfo
	{
		readonly Doc d;

		internal DocProxy(Doc d) : base(typeof(HTMLDocument))
		{
			this.d = d;
		}

		public string TypeName { get; set; }
		public bool CanCastTo(Type t, object o) => true;

		public override IMessage Invoke(IMessage msg)
		{
			IMethodCallMessage m = (IMethodCallMessage)msg;
			try
			{
				object r = null;
				if (m.MethodName == "SetUIHandler")
				{
					d.UIHandler = m.Args[0];
				}
				else
				{
					r = m.MethodBase.Invoke(d, m.Args);
				}
				return new ReturnMessage(r, m.Args, m.ArgCount, m.LogicalCallContext, m);
			}
			catch (TargetInvocationException e)
			{
				return new ReturnMessage(e.InnerException, m);
			}
		}
	}
}
