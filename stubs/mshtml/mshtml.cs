// Stand-in for mshtml, Internet Explorer's COM document interfaces (a host that is not on this
// machine). It declares only the members htmlpdf.HtmlPDFMain calls on the web-browser path; a
// document from IE's WebBrowser implements them. No object here implements them.
namespace mshtml
{
	public struct _RemotableHandle
	{
		public int fContext;
		public int u;
	}

	public interface IHTMLStyle
	{
		string pageBreakBefore { get; set; }
		string pageBreakAfter { get; set; }
		string borderStyle { get; set; }
	}

	public interface IHTMLElementCollection
	{
		int length { get; set; }
		object item(object name, object index);
	}

	public interface IHTMLElement
	{
		string tagName { get; }
		int offsetLeft { get; }
		int offsetTop { get; }
		int offsetWidth { get; }
		int offsetHeight { get; }
		IHTMLElement offsetParent { get; }
		IHTMLElement parentElement { get; }
		IHTMLStyle style { get; }
		object all { get; }
		object getAttribute(string strAttributeName, int lFlags);
		string innerText { get; set; }
	}

	public interface IHTMLElement2
	{
		int scrollTop { get; set; }
		int scrollWidth { get; }
		int scrollHeight { get; }
		int clientWidth { get; }
		int clientHeight { get; }
	}

	public interface IHTMLBodyElement
	{
		string scroll { get; set; }
	}

	public interface IHTMLDocument2
	{
		IHTMLElement body { get; }
	}
}
