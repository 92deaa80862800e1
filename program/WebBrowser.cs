/*
 * Hosts an Internet Explorer ActiveX browser inside a Windows Forms control and turns the loaded
 * document's events into one .NET event. Every loading method navigates, then pumps messages until
 * the document has a body, and only then binds the document's handlers and registers the control
 * as the document's UI handler. Bindings belong to a document, so each navigation has to bind them
 * again. MSHTML routes each bound DOM event to DefaultMethod, which raises HtmlEvent with the
 * current event object. It also calls back into the IDocHostUIHandler methods, and GetHostInfo
 * uses _bScroll to pick the border and scrollbar style.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Reflection;
using AxSHDocVw;
using mshtml;
using System.Runtime.InteropServices;

namespace workingTitle
{
	/// <summary>
	/// The loaded document is cast to this interface so SetUIHandler can register the control,
	/// after which MSHTML asks it for host info, context menus and accelerators.
	/// </summary>
	[ComImport, Guid("3050f3f0-98b5-11cf-bb82-00aa00bdce0b")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface ICustomDoc
	{
		[PreserveSig] void SetUIHandler([In] IDocHostUIHandler pUIHandler);
	}


	#region Wrapper 
	/// <summary>
	/// Declared as an IUnknown interface, so calls bind by vtable slot: the method order must match
	/// the native interface exactly, or MSHTML would call the wrong method.
	/// </summary>
	[Guid("BD3F23C0-D43E-11CF-893B-00AA00BDCE1A")]
		[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]      
	public interface IDocHostUIHandler
	{
		/// <summary>
		/// PreserveSig hands the return value back as the raw result code instead of turning
		/// failures into exceptions, so each implementation must return the code itself.
		/// </summary>
		[PreserveSig]
		uint ShowContextMenu(
			uint dwID,
			ref tagPOINT ppt,
			[MarshalAs(UnmanagedType.IUnknown)] object pcmdtReserved,
			[MarshalAs(UnmanagedType.IDispatch)] object pdispReserved);
		[PreserveSig]
		int GetHostInfo(ref DOCHOSTUIINFO info);
		[PreserveSig]
		uint ShowUI(
			uint dwID,
			[MarshalAs(UnmanagedType.Interface)] IntPtr pActiveObject,
			[MarshalAs(UnmanagedType.Interface)] IntPtr pCommandTarget,
			[MarshalAs(UnmanagedType.Interface)] IntPtr pFrame,
			[MarshalAs(UnmanagedType.Interface)] IntPtr pDoc);
		[PreserveSig]
		uint HideUI();
		[PreserveSig]
		uint UpdateUI();
		[PreserveSig]
		void EnableModeless(int fEnable);
		[PreserveSig]
		void OnDocWindowActivate(int fActivate);
		[PreserveSig]
		void OnFrameWindowActivate(int fActivate);
		[PreserveSig]
		void ResizeBorder(
			ref tagRECT prcBorder,
			[MarshalAs(UnmanagedType.Interface)] IntPtr pUIWindow,
			int fRameWindow);
		[PreserveSig]
		int TranslateAccelerator(
			ref tagMSG lpmsg,
			ref Guid pguidCmdGroup,
			uint nCmdID);
		[PreserveSig]
		void GetOptionKeyPath(
			ref string pchKey, uint dw);
		[PreserveSig]
		void GetDropTarget(
			[MarshalAs(UnmanagedType.Interface)] 
			IntPtr pDropTarget,
			[MarshalAs(UnmanagedType.Interface)] 
			ref IntPtr ppDropTarget);
		[PreserveSig]
		void GetExternal(
			[MarshalAs(UnmanagedType.IDispatch)]
			out object ppDispatch);
		[PreserveSig]
		void TranslateUrl(
			uint dwTranslate, 
			ref ushort pchURLIn,
			string ppchURLOut);		
		[PreserveSig]
		void FilterDataObject(
			IDataObject pDO,
			ref IDataObject ppDORet);
	}

	/// <summary>
	/// GetHostInfo fills this struct; Marshal.SizeOf gives 20 bytes for its five four-byte fields,
	/// and that is written into cbSize.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)] 
	public struct DOCHOSTUIINFO 
	{ 
		[MarshalAs(UnmanagedType.U4)] 
		public int cbSize;                         // [In/Out] Size of structure in bytes 

		[MarshalAs(UnmanagedType.I4)] 
		public int dwFlags;                        // [In/Out] DOCHOSTUIFLAG UI flags. 

		[MarshalAs(UnmanagedType.I4)] 
		public int dwDoubleClick;                  // [In/Out] DOCHOSTUIDBLCLICK UI double-click. 

		[MarshalAs(UnmanagedType.I4)] 
		public int dwReserved1;                    // [In/Out] Reserved 
		[MarshalAs(UnmanagedType.I4)] 
		public int dwReserved2;                    // [In/Out] Reserved 
	} 

	/// <summary>
	/// Each value is a single bit, so GetHostInfo ORs them together and casts the result to int for
	/// dwFlags.
	/// </summary>
	public enum DOCHOSTUIFLAG
	{
		DOCHOSTUIFLAG_DIALOG                        = 0x00000001,   
		DOCHOSTUIFLAG_DISABLE_HELP_MENU             = 0x00000002,   
		DOCHOSTUIFLAG_NO3DBORDER                    = 0x00000004,   
		DOCHOSTUIFLAG_SCROLL_NO                     = 0x00000008,   
		DOCHOSTUIFLAG_DISABLE_SCRIPT_INACTIVE       = 0x00000010,   
		DOCHOSTUIFLAG_OPENNEWWIN                    = 0x00000020,   
		DOCHOSTUIFLAG_DISABLE_OFFSCREEN             = 0x00000040,   
		DOCHOSTUIFLAG_FLAT_SCROLLBAR                = 0x00000080,   
		DOCHOSTUIFLAG_DIV_BLOCKDEFAULT              = 0x00000100,   
		DOCHOSTUIFLAG_ACTIVATE_CLIENTHIT_ONLY       = 0x00000200,   
		DOCHOSTUIFLAG_OVERRIDEBEHAVIORFACTORY       = 0x00000400,
		DOCHOSTUIFLAG_CODEPAGELINKEDFONTS           = 0x00000800,
		DOCHOSTUIFLAG_URL_ENCODING_DISABLE_UTF8     = 0x00001000,  
		DOCHOSTUIFLAG_URL_ENCODING_ENABLE_UTF8      = 0x00002000,
		DOCHOSTUIFLAG_ENABLE_FORMS_AUTOCOMPLETE     = 0x00004000, 
		DOCHOSTUIFLAG_ENABLE_INPLACE_NAVIGATION     = 0x00010000,
		DOCHOSTUIFLAG_IME_ENABLE_RECONVERSION       = 0x00020000,    
		DOCHOSTUIFLAG_THEME                         = 0x00040000,    
		DOCHOSTUIFLAG_NOTHEME                       = 0x00080000,    
		DOCHOSTUIFLAG_NOPICS                        = 0x00100000,    
		DOCHOSTUIFLAG_NO3DOUTERBORDER               = 0x00200000,    
		DOCHOSTUIFLAG_DELEGATESIDOFDISPATCH         = 0x00400000,    
	};

//  DOCHOSTUITYPE
	public enum DOCHOSTUITYPE 
	{ 
		DOCHOSTUITYPE_BROWSE = 0,       // NOTE: for explorer mode 
		DOCHOSTUITYPE_AUTHOR = 1,       // NOTE: for trident standalone mode 
	}; 

//  Double-click enumeration (double-click means double-click on the
//  html document, not the title bar).
	public enum DOCHOSTUIDBLCLK
	{
		DOCHOSTUIDBLCLK_DEFAULT                     = 0,    
		//  Perform default action
		DOCHOSTUIDBLCLK_SHOWPROPERTIES              = 1,    
		//  Show the properties for the element (if any) under the pointer
		DOCHOSTUIDBLCLK_SHOWCODE                    = 2,    
		//  Show the source code in notepad
	};

	/// <summary>
	/// OLE constant returned if succesful.
	/// </summary>
	internal struct HRESULT
	{
		/// <summary>
		/// The handler methods return bare 0 and 1, which equal S_OK and S_FALSE here.
		/// </summary>
		public const int S_OK      /*= 0x00000000*/ = 0;
		public const int S_FALSE   /*= 0x00000001*/ = 1;
		public const int E_NOTIMPL /*= 0x80004001*/ = unchecked((int)0x80004001);
		public const int E_INVALIDARG = unchecked((int)0x80070057);
		public const int E_NOINTERFACE = unchecked((int)0x80004002);
	}
	
	[StructLayout(LayoutKind.Sequential, Pack=0, CharSet = CharSet.Ansi)] 
	public struct tagMSG 
	{ 
		public IntPtr  hwnd; 
		public uint    message; 
		public IntPtr  wParam; 
		public IntPtr  lParam; 
		public uint    time; 
		public tagPOINT   pt; 
	} 

	#endregion

	/// <summary>
	/// Dual interface implemented by the control, which GetExternal hands to page script.
	/// </summary>
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface ITest
	{
		void DisplayDialog();
	}

	///<summary>
	/// Summary description for WebBrowser.
	///</summary>
	public class WebBrowser : System.Windows.Forms.Control, ITest, IDocHostUIHandler
	{
		/// <summary>
		/// All document access goes through this control's Document, which stays null or bodiless
		/// until navigation has progressed.
		/// </summary>
		public AxSHDocVw.AxWebBrowser axWebBrowser1;
		/// <summary>
		/// Chooses the start page and the flags GetHostInfo reports, so it must be set before
		/// navigation starts.
		/// </summary>
		public bool _bScroll = false;
		/// <summary>
		/// Raised once per bound DOM event; subscribers tell click, key, mousedown and scroll apart
		/// through the event object's type.
		/// </summary>
		public event HtmlEventHandler HtmlEvent;

		/// <summary>
		/// Sets _bScroll to true first, so this constructor loads default2.html and requests flat
		/// scrollbars.
		/// </summary>
		public WebBrowser()
		{
			_bScroll = true;
			this.InitializeComponent(null);
			// Missing.Value fills Navigate's optional COM arguments that are left out.
			object ob=System.Reflection.Missing.Value;

			if(_bScroll == false)
			{
				axWebBrowser1.Navigate(System.Windows.Forms.Application.StartupPath+"\\wwwRoot\\default.html",ref ob,ref ob,ref ob,ref ob);
			}
			else
			{
				axWebBrowser1.Navigate(System.Windows.Forms.Application.StartupPath+"\\wwwRoot\\default2.html",ref ob,ref ob,ref ob,ref ob);
			}
			IHTMLDocument2 doc=(IHTMLDocument2)axWebBrowser1.Document;	
			object o = null;
			// There is no timeout, so the constructor returns only once the document exists and
			// has a body.
			while (o == null)
			{
				if(doc != null)
				{
					o=doc.body;					
				}
				// Navigation advances only while the UI thread handles messages, so without
				// DoEvents the loop would never see the body appear.
				Application.DoEvents();
				doc=(IHTMLDocument2)axWebBrowser1.Document;					
			}
 			// Assigning the control as a handler makes MSHTML call its DispId 0 member; after
 			// these, scroll is bound on the window and the control is registered as UI handler.
 			doc.onclick =  this;		
			doc.onkeypress = this;		
			doc.onkeyup = this;					
			doc.onkeydown = this;
			doc.onmousedown = this;
			((IHTMLWindow2)doc.frames).onscroll=this;
			((ICustomDoc)doc).SetUIHandler(this); 
			 
		}
		/// <summary>
		/// Reloads the start page chosen by the current _bScroll and rebinds every handler on the
		/// new document.
		/// </summary>
		public void Init()
		{
			object ob=System.Reflection.Missing.Value;
			object old=axWebBrowser1.Document;

			if(_bScroll == false)
			{
				axWebBrowser1.Navigate(System.Windows.Forms.Application.StartupPath+"\\wwwRoot\\default.html",ref ob,ref ob,ref ob,ref ob);
			}
			else
			{
				axWebBrowser1.Navigate(System.Windows.Forms.Application.StartupPath+"\\wwwRoot\\default2.html",ref ob,ref ob,ref ob,ref ob);
			}
			IHTMLDocument2 doc=(IHTMLDocument2)axWebBrowser1.Document;	
			object o = null;
			while (o == null)
			{
				if(doc != null && doc != old)
				{
					o=doc.body;					
				}
				Application.DoEvents();
				doc=(IHTMLDocument2)axWebBrowser1.Document;					
			}
 			doc.onclick =  this;		
			doc.onkeypress = this;		
			doc.onkeyup = this;					
			doc.onkeydown = this;
			doc.onmousedown = this;
			((IHTMLWindow2)doc.frames).onscroll=this;
			((ICustomDoc)doc).SetUIHandler(this); 		
		}		
		/// <summary>
		/// The parent is cast to Control and becomes the browser's Parent; null is accepted, and
		/// any other type throws InvalidCastException.
		/// </summary>
		public WebBrowser(object parent,bool bScroll)
		{
			_bScroll = bScroll;
			this.InitializeComponent(parent);
			object ob=System.Reflection.Missing.Value;

			if(_bScroll == false)
			{
				axWebBrowser1.Navigate(System.Windows.Forms.Application.StartupPath+"\\wwwRoot\\default.html",ref ob,ref ob,ref ob,ref ob);
			}
			else
			{
				axWebBrowser1.Navigate(System.Windows.Forms.Application.StartupPath+"\\wwwRoot\\default2.html",ref ob,ref ob,ref ob,ref ob);
			}

			IHTMLDocument2 doc=(IHTMLDocument2)axWebBrowser1.Document;	
			object o = null;
			while (o == null)
			{
				if(doc != null)
				{
					o=doc.body;					
				}
				Application.DoEvents();
				doc=(IHTMLDocument2)axWebBrowser1.Document;					
			}
 			doc.onclick =  this;		
			doc.onkeypress = this;		
			doc.onkeyup = this;					
			doc.onkeydown = this;
			doc.onmousedown = this;
			((IHTMLWindow2)doc.frames).onscroll=this;
			((ICustomDoc)doc).SetUIHandler(this); 						
	
		}
		/// <summary>
		/// The size is passed unchanged as the zoom command's input, with no prompt shown to the
		/// user.
		/// </summary>
		public void ChangeFontSize(int size)
		{
			object nothing=null;
			object o=size;
			axWebBrowser1.ExecWB(SHDocVw.OLECMDID.OLECMDID_ZOOM,SHDocVw.OLECMDEXECOPT.OLECMDEXECOPT_DONTPROMPTUSER,ref o,ref nothing);
		}
		/// <summary>
		/// Maximum follows the body's rendered height, and the step sizes follow the screen height
		/// rather than the pane.
		/// </summary>
		public void UpdateScrollBar(VScrollBar vsb)
		{	
			IHTMLDocument2 doc=(IHTMLDocument2)axWebBrowser1.Document;				
			IHTMLWindow2 w=(IHTMLWindow2)doc.frames;

			if(vsb != null)
			{				
				vsb.Minimum = 0;
				vsb.Maximum = doc.body.offsetHeight;
				// Integer division: a 1025-pixel screen gives LargeChange 512 and SmallChange 256.
				vsb.LargeChange = w.screen.height/2;
				vsb.SmallChange = w.screen.height/4;
			}
		
		}
		/// <summary>
		/// Requires a loaded document; a null html throws before the body is touched.
		/// </summary>
		public void LoadHtml(string html,VScrollBar vsb)
		{
			IHTMLDocument2 doc=(IHTMLDocument2)axWebBrowser1.Document;				
			IHTMLWindow2 w=(IHTMLWindow2)doc.frames;
			
 			// Replaces the body's content while keeping the document, so the handlers already
 			// bound stay in place.
 			doc.body.innerHTML = html.ToString();
			// repaints only: the control's own Refresh would reload the page and lose the new body
			((Control)this.axWebBrowser1).Refresh(); 		
			
			if(vsb != null)
			{				
				vsb.Minimum = 0;
				vsb.Maximum = doc.body.offsetHeight;
				vsb.LargeChange = w.screen.height/2;
				vsb.SmallChange = w.screen.height/4;
				// Reset last, after Maximum is set, so 0 stays within the new range.
				vsb.Value = 0;
			}			
		}		
		
		/// <summary>
		/// Leaving base uncalled means this control raises no KeyPress event; KeyDown and KeyUp
		/// below do the same.
		/// </summary>
		protected override void OnKeyPress(System.Windows.Forms.KeyPressEventArgs e)
		{					
		}
		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
		}
		
		protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
		{			
		}
		protected override void OnKeyUp(System.Windows.Forms.KeyEventArgs e)
		{			
		}

		/// <summary>
		/// Uses the same wait-and-bind sequence as the start page loads, so it blocks until the new
		/// page has a body.
		/// </summary>
		public void LoadUrl(string url)
		{
			object ob=System.Reflection.Missing.Value;
			object old=axWebBrowser1.Document;
			axWebBrowser1.Navigate(url,ref ob,ref ob,ref ob,ref ob);
			IHTMLDocument2 doc=(IHTMLDocument2)axWebBrowser1.Document;	
			object o = null;
			while (o == null)
			{
				if(doc != null && doc != old)
				{
					o=doc.body;					
				}
				Application.DoEvents();
				doc=(IHTMLDocument2)axWebBrowser1.Document;					
			}
 			doc.onclick =  this;		
			doc.onkeypress = this;		
			doc.onkeyup = this;					
			doc.onkeydown = this;
			doc.onmousedown = this;
			((IHTMLWindow2)doc.frames).onscroll=this;
			((ICustomDoc)doc).SetUIHandler(this); 			

		}
		/// <summary>
		/// MSHTML invokes DISPID 0 on an object assigned to an onXXX property, which routes every
		/// bound event here.
		/// </summary>
		[DispId(0)]
		public void DefaultMethod()
		{
			if(HtmlEvent != null)
			{			
				IHTMLDocument2 doc=(IHTMLDocument2)axWebBrowser1.Document;				
				// The window's current event is read during the callback, the only time it
				// describes the event being handled.
				IHTMLEventObj eventObj =(IHTMLEventObj) doc.parentWindow.@event;
				HtmlEventArgs e = new HtmlEventArgs(eventObj);
				HtmlEvent(this,e);
			}
		}

		/// <summary>
		/// Returning 0 tells MSHTML the host handled the menu, so the browser shows no context menu
		/// of its own.
		/// </summary>
		public uint ShowContextMenu(uint dwID,ref tagPOINT ppt,         
			[MarshalAs( UnmanagedType.IUnknown )]object pcmdtReserved,             
			[MarshalAs( UnmanagedType.IDispatch)]object pdispReserved ) 
		{				
			Console.WriteLine("ShowContextMenu");
			return 0;
		} 
 
		/// <summary>
		/// Called by MSHTML after SetUIHandler; _bScroll is read at that moment.
		/// </summary>
		public int GetHostInfo(ref DOCHOSTUIINFO info ) 
		{ 
			Console.WriteLine("GetHostInfo");
			info.cbSize  = Marshal.SizeOf( typeof( DOCHOSTUIINFO ) ); 
			// 0 is DOCHOSTUIDBLCLK_DEFAULT.
			info.dwDoubleClick = 0;
			// Without scroll the flags come to 0x1001C (no border, no scrollbars); with scroll
			// they come to 0x10090 (flat scrollbars).
			if(_bScroll == false)
			info.dwFlags = (int) (DOCHOSTUIFLAG.DOCHOSTUIFLAG_NO3DBORDER | DOCHOSTUIFLAG.DOCHOSTUIFLAG_SCROLL_NO | DOCHOSTUIFLAG.DOCHOSTUIFLAG_DISABLE_SCRIPT_INACTIVE | DOCHOSTUIFLAG.DOCHOSTUIFLAG_ENABLE_INPLACE_NAVIGATION);
			else
				info.dwFlags = (int) (DOCHOSTUIFLAG.DOCHOSTUIFLAG_DISABLE_SCRIPT_INACTIVE | DOCHOSTUIFLAG.DOCHOSTUIFLAG_FLAT_SCROLLBAR | DOCHOSTUIFLAG.DOCHOSTUIFLAG_ENABLE_INPLACE_NAVIGATION);

			info.dwReserved1 = 0; 
			info.dwReserved2 = 0; 
			return 0; 
		} 
     
		/// <summary>
		/// Returns 0 like the other UI callbacks and only writes a trace line.
		/// </summary>
		public uint ShowUI(uint dwID, 
			[MarshalAs( UnmanagedType.Interface)]IntPtr pActiveObject, 
			[MarshalAs( UnmanagedType.Interface)]IntPtr pCommandTarget,                
			[MarshalAs( UnmanagedType.Interface)]IntPtr pFrame, 
			[MarshalAs( UnmanagedType.Interface)]IntPtr pDoc )	
		{
			Console.WriteLine("ShowUI");
			return 0;
		} 
 
		public uint HideUI() 
		{ 
			Console.WriteLine("HideUI");
			return 0;
		} 
		public uint UpdateUI() 
		{ 
			Console.WriteLine("UpdateUI");
			return 0;
		} 
   
		/// <summary>
		/// These callbacks only log a trace line and change nothing in the browser.
		/// </summary>
		public void EnableModeless(int fEnable)
		{
			Console.WriteLine("EnableModeless");
		} 
		public void OnDocWindowActivate(int fActivate)
		{
			Console.WriteLine("OnDocWindowActivate");
		} 
		public void OnFrameWindowActivate(int fActivate)
		{
			Console.WriteLine("OnFrameWindowActivate");
		} 
   
		public void ResizeBorder(   
			ref tagRECT prcBorder,             
			[MarshalAs( UnmanagedType.Interface)]IntPtr pUIWindow,             
			int fRameWindow)	 
		{
			Console.WriteLine("ResizeBorder");
		} 
		/// <summary>
		/// Reports every message as already processed, so Windows Forms skips its own key
		/// preprocessing for this control.
		/// </summary>
		public override bool PreProcessMessage(ref Message m)	 
		{		
			return true;
		}
		
		/// <summary>
		/// Returns 1 (S_FALSE), so the browser still handles the key itself, receiving the key as
		/// it was rewritten below.
		/// </summary>
		public int TranslateAccelerator(ref tagMSG lpmsg, ref Guid pguidCmdGroup, uint nCmdID )			 
		{
			Console.WriteLine("TranslateAccelerator");
			// The F5 key is rewritten to R before the browser sees it.
			if(lpmsg.wParam == (IntPtr)Keys.F5)
			{
				lpmsg.wParam = (IntPtr)Keys.R;
			}

			return 1;
		}
		public void GetOptionKeyPath(ref string pchKey, uint dw)
		{
			Console.WriteLine("GetOptionKeyPath");
		}
		public void GetDropTarget(  
			[MarshalAs(UnmanagedType.Interface)]IntPtr pDropTarget,
			[MarshalAs(UnmanagedType.Interface)]ref IntPtr ppDropTarget)
		{
			Console.WriteLine("GetDropTarget");
		}
		public void GetExternal(
			[MarshalAs(UnmanagedType.IDispatch)]out object ppDispatch)
		{
			// Page script reaching window.external gets this control, which makes public members
			// such as DisplayDialog callable from script.
			ppDispatch = this;
			Console.WriteLine("GetExternal");
		}
		public void TranslateUrl(  
			uint dwTranslate, 
			ref ushort pchURLIn,
			string ppchURLOut)
		{	
			Console.WriteLine("TranslateUrl");
		}
		public void FilterDataObject(     
			IDataObject pDO,
			ref IDataObject ppDORet)
		{
			Console.WriteLine("FilterDataObject");
		}

		/// <summary>
		/// Shows a modal box owned by this control, which blocks the caller until it is closed.
		/// </summary>
		public void DisplayDialog()
		{
			Console.WriteLine("DisplayDialog");
			System.Windows.Forms.MessageBox.Show(this,"Test!");
		}

#region Component Designer generated code
	/// <summary> 
	/// Required method for Designer support - do not modify 
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent(object parent)
		{
			this.axWebBrowser1 = new AxSHDocVw.AxWebBrowser();
			this.axWebBrowser1.Parent = (System.Windows.Forms.Control)parent;
			((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).BeginInit();
			this.SuspendLayout();
			// 
			// axWebBrowser1 
			// 
			this.axWebBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.axWebBrowser1.Enabled = true;
			this.axWebBrowser1.Location = new System.Drawing.Point(0, 0);
			this.axWebBrowser1.Size = new System.Drawing.Size(640, 404);
			this.axWebBrowser1.TabIndex = 0;
			// 
			// WebBrowser 
			// 
			this.Controls.Add(this.axWebBrowser1); 
			this.Size = new System.Drawing.Size(640, 404); 
			this.Text = "WebBrowser";
			((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).EndInit();
			this.ResumeLayout(false);
		}

	#endregion "Component Designer generated code"

	/// <summary>
	/// Carries the raw MSHTML event object, from which handlers read type, key codes and source
	/// element.
	/// </summary>
	public class HtmlEventArgs
	{
		public IHTMLEventObj Event;		

		public  HtmlEventArgs(IHTMLEventObj Event)
		{
			this.Event = Event;
		}
	}
	/// <summary>
	/// Signature of HtmlEvent; s is always the WebBrowser that raised it.
	/// </summary>
	public delegate void HtmlEventHandler(object s, HtmlEventArgs e);

	/// <summary>
	/// Rebinds only keydown and click on the current document and subscribes to NewWindow2 once,
	/// however often it is called.
	/// </summary>
	public void button1_Click()
	{
		IHTMLDocument2 doc=(IHTMLDocument2)axWebBrowser1.Document; 
		doc.onkeydown =  this; 
		doc.onclick = this;

		axWebBrowser1.NewWindow2 -= new AxSHDocVw.DWebBrowserEvents2_NewWindow2EventHandler( newwindow );
		axWebBrowser1.NewWindow2 += new AxSHDocVw.DWebBrowserEvents2_NewWindow2EventHandler( newwindow );
		((ICustomDoc)doc).SetUIHandler(this); 
	} 

	/// <summary>
	/// Only logs, and leaves the event's Cancel untouched, so the new window goes ahead.
	/// </summary>
	public void newwindow( object o, AxSHDocVw.DWebBrowserEvents2_NewWindow2Event e )
	{
		Console.WriteLine("New Window");

	}
}}
