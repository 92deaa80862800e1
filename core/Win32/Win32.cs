/*
 * Declares Win32 constants as C# enums, each in its own block of one namespace, giving typed names
 * to message IDs, style and hit-test bits, cursor IDs and return codes. Several members are
 * computed from others: the side CCS styles OR CCS_VERT into a base style, and the header and
 * list-view codes are offsets from a base value.
 */
namespace workingTitle.Win32 {
	public enum AlphaFlags : byte {
		AC_SRC_OVER = 0x0, AC_SRC_ALPHA = 0x1
	}
}
namespace workingTitle.Win32 {
	/// <summary>
	/// Starts at 1, so default(BackgroundMode), which is 0, matches no named member.
	/// </summary>
	public enum BackgroundMode : int {
		TRANSPARENT = 1, OPAQUE = 2
	}
}
namespace workingTitle.Win32 {
	public enum ComboBoxMessages : int {
		CB_GETDROPPEDSTATE = 0x0157
	}
}
namespace workingTitle.Win32 {
	public enum CommonControlInitFlags : int {
		ICC_LISTVIEW_CLASSES   = 0x00000001,  // listview, header
		ICC_TREEVIEW_CLASSES   = 0x00000002,  // treeview, tooltips
		ICC_BAR_CLASSES        = 0x00000004,  // toolbar, statusbar, trackbar, tooltips
		ICC_TAB_CLASSES        = 0x00000008,  // tab, tooltips
		ICC_UPDOWN_CLASS       = 0x00000010,  // updown
		ICC_PROGRESS_CLASS     = 0x00000020,  // progress
		ICC_HOTKEY_CLASS       = 0x00000040,  // hotkey
		ICC_ANIMATE_CLASS      = 0x00000080,  // animate
		ICC_WIN95_CLASSES      = 0x000000FF,  // ICC_LISTVIEW_CLASSES | ICC_TREEVIEW_CLASSES | ICC_BAR_CLASSES 
											  // | ICC_TAB_CLASSES | ICC_UPDOWN_CLASS | ICC_PROGRESS_CLASS 
											  // | ICC_HOTKEY_CLASS | ICC_ANIMATE_CLASS
		ICC_DATE_CLASSES       = 0x00000100,  // month picker, date picker, time picker, 
											  // updown
		ICC_USEREX_CLASSES     = 0x00000200,  // comboex
		ICC_COOL_CLASSES       = 0x00000400,  // rebar (coolbar) control
		ICC_INTERNET_CLASSES   = 0x00000800,
		ICC_PAGESCROLLER_CLASS = 0x00001000,
		ICC_NATIVEFNTCTL_CLASS = 0x00002000   // native font control 
	};
}
namespace workingTitle.Win32 {
	public enum CommonControlStyles : int {
		CCS_TOP            = 0x00000001,
		CCS_NOMOVEY        = 0x00000002,
		/// <summary>
		/// CCS_BOTTOM (0x03) shares the 0x01 bit with CCS_TOP, so a bitwise test such as style
		/// &amp; CCS_TOP is nonzero for both; compare whole values to tell them apart.
		/// </summary>
		CCS_BOTTOM         = 0x00000003,
		CCS_NORESIZE       = 0x00000004,
		CCS_NOPARENTALIGN  = 0x00000008,
		CCS_ADJUSTABLE     = 0x00000020,
		CCS_NODIVIDER      = 0x00000040,
		CCS_VERT           = 0x00000080,
		/// <summary>
		/// With CCS_VERT at 0x80, these give CCS_LEFT = 0x81, CCS_RIGHT = 0x83 and CCS_NOMOVEX =
		/// 0x82.
		/// </summary>
		CCS_LEFT           = (CCS_VERT | CCS_TOP),
		CCS_RIGHT          = (CCS_VERT | CCS_BOTTOM),
		CCS_NOMOVEX        = (CCS_VERT | CCS_NOMOVEY)
	};
}
namespace workingTitle.Win32 {
	//See http://www.hdtvmagazine.com/coding/windows/howto-mousecursor.html
	//And http://www.csharpfriends.com/Forums/ShowPost.aspx?PostID=263&PageIndex=-1
	public enum CursorType : uint {
		/// <summary>
		/// Plain identifiers rather than bit flags; values between members, such as 32647, have no
		/// name.
		/// </summary>
		IDC_ARROW        = 32512,
		IDC_IBEAM        = 32513,
		IDC_WAIT         = 32514,
		IDC_CROSS        = 32515,
		IDC_UPARROW      = 32516,
		IDC_SIZE         = 32640,
		IDC_ICON         = 32641,
		IDC_SIZENWSE     = 32642,
		IDC_SIZENESW     = 32643,
		IDC_SIZEWE       = 32644,
		IDC_SIZENS       = 32645,
		IDC_SIZEALL      = 32646,  /* not in win3.1 */
		IDC_NO           = 32648, /*not in win3.1 */
		IDC_HAND         = 32649,
		IDC_APPSTARTING  = 32650, /* not in win3.1 */
		IDC_HELP         = 32651
	}
}
namespace workingTitle.Win32 {
	public enum HeaderControlHitTestFlags : uint {
		/// <summary>
		/// Each member is a separate bit, so results can combine, e.g. HHT_ABOVE | HHT_TOLEFT =
		/// 0x0900.
		/// </summary>
		HHT_NOWHERE     = 0x0001,
		HHT_ONHEADER    = 0x0002,
		HHT_ONDIVIDER   = 0x0004,
		HHT_ONDIVOPEN   = 0x0008,
		HHT_ABOVE       = 0x0100,
		HHT_BELOW       = 0x0200,
		HHT_TORIGHT     = 0x0400,
		HHT_TOLEFT      = 0x0800
	}
}
namespace workingTitle.Win32 {

	/// <summary>
	/// Messages sent to the HeaderControl.  HDM_FIRST = 0x1200
	/// </summary>
	public enum HeaderControlMessages : int {
		/// <summary>
		/// 4608 equals 0x1200, but the members below add to the literal rather than to HDM_FIRST:
		/// HDM_HITTEST = 4614, HDM_GETITEMRECT = 4615, HDM_SETIMAGELIST = 4616. Changing HDM_FIRST
		/// alone would not move them.
		/// </summary>
		HDM_FIRST        = 4608,
		HDM_GETITEMRECT  = 0x1200 + 7,
		HDM_HITTEST      = 0x1200 + 6,
		HDM_SETIMAGELIST = (0x1200 + 8)
	}

}
namespace workingTitle.Win32 {
	public enum HeaderControlNotifications : int {
		/// <summary>
		/// These codes are negative: HDN_FIRST is -300, so the derived members are -322, -326 and
		/// -327.
		/// </summary>
		HDN_FIRST    =  (0-300),
		HDN_BEGINTRACKW = (HeaderControlNotifications.HDN_FIRST-26),
		HDN_ENDTRACKW = (HeaderControlNotifications.HDN_FIRST-27),
		HDN_ITEMCLICKW = (HeaderControlNotifications.HDN_FIRST-22)
	}
}
namespace workingTitle.Win32 {
	public enum ListViewMessages : int  { 
		/// <summary>
		/// LVM_FIRST is 4096, giving LVM_GETITEMSTATE = 4140 and LVM_GETSUBITEMRECT = 4152.
		/// </summary>
		LVM_FIRST          = 0x1000,
		LVM_GETSUBITEMRECT = (LVM_FIRST+56),
		LVM_GETITEMSTATE   = (LVM_FIRST+44),
	}
}
namespace workingTitle.Win32 {
	public enum MenuCharReturnValues : int {
		MNC_IGNORE  = 0,
		MNC_CLOSE   = 1,
		MNC_EXECUTE = 2,
		MNC_SELECT  = 3
	}
}
namespace workingTitle.Win32 {
	public enum MouseActivateFlags : int {
		MA_ACTIVATE          = 1,
		MA_ACTIVATEANDEAT    = 2,
		MA_NOACTIVATE        = 3,
		MA_NOACTIVATEANDEAT  = 4
	}
}
namespace workingTitle.Win32 {
	public enum MouseHookFilters : int  {
		/// <summary>
		/// Values are not contiguous: 3 and 4 have no member.
		/// </summary>
		MSGF_DIALOGBOX   = 0,
		MSGF_MESSAGEBOX  = 1,
		MSGF_MENU        = 2,
		MSGF_SCROLLBAR   = 5,
		MSGF_NEXTWINDOW  = 6
	}
}
