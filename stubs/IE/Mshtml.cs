// Stand-in for Internet Explorer's control and its MSHTML document: the mshtml interfaces the program uses (implemented in Document.cs).
using System.Collections;

namespace mshtml
{
	public interface IHTMLDocument2
	{
		IHTMLElement body { get; }
		object frames { get; }
		IHTMLWindow2 parentWindow { get; }
		string title { get; }
		object onclick { get; set; }
		object onkeydown { get; set; }
		object onkeyup { get; set; }
		object onkeypress { get; set; }
		object onmousedown { get; set; }
		bool execCommand(string cmdID, bool showUI, object value);
	}

	public interface IHTMLDocument3
	{
		IHTMLElementCollection getElementsByName(string v);
		IHTMLElement getElementById(string v);
	}

	public interface HTMLDocument : IHTMLDocument2, IHTMLDocument3
	{
	}

	public interface IHTMLElement
	{
		IHTMLStyle style { get; }
		IHTMLElement parentElement { get; }
		string tagName { get; }
		string id { get; }
		int offsetTop { get; }
		int offsetHeight { get; }
		object children { get; }
		string innerHTML { get; set; }
	}

	public interface IHTMLStyle
	{
		string display { get; set; }
		string border { get; set; }
		string fontSize { get; set; }
	}

	public interface IHTMLDOMNode
	{
		object childNodes { get; }
		IHTMLDOMNode previousSibling { get; }
		IHTMLDOMNode nextSibling { get; }
		IHTMLDOMNode parentNode { get; }
		bool hasChildNodes();
	}

	public interface IHTMLDOMChildrenCollection
	{
		int length { get; }
		object item(int index);
	}

	public interface IHTMLElementCollection : IEnumerable
	{
		object item(object name, object index);
	}

	public interface IHTMLWindow2
	{
		object onscroll { get; set; }
		IHTMLScreen screen { get; }
		IHTMLEventObj @event { get; }
		void scrollTo(int x, int y);
	}

	public interface IHTMLScreen
	{
		int height { get; }
	}

	public interface IHTMLEventObj
	{
		string type { get; }
		IHTMLElement srcElement { get; }
		int keyCode { get; }
		int button { get; }
		bool cancelBubble { get; set; }
	}

	/// <summary>
	/// These structs have no fields here, while the mshtml interop's tagPOINT holds x and y, and
	/// its tagRECT holds left, top, right and bottom.
	/// </summary>
	public struct tagPOINT
	{
	}

	public struct tagRECT
	{
	}
}
