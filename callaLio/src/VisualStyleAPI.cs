/*
 * Draws Windows visual-style backgrounds for tab, rebar, toolbar and button parts onto a GDI+
 * Graphics by calling uxtheme.dll through P/Invoke. EnableTheme checks once whether uxtheme.dll
 * loads and a theme is active, then caches that answer. Each public Draw method opens a theme
 * handle for its class on first use while themes are enabled, keeps it in a static field, and
 * hands it with part and state ids to DrawTheme. Handles stay open across calls until
 * CloseThemeHandle closes and clears all four; a later draw opens them again.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;

namespace callaLio
{
	public static class VisualStyleAPI {
		[DllImport("uxtheme.dll", CharSet=CharSet.Unicode)]
		static extern int IsThemeActive();

		[DllImport("uxtheme.dll", CharSet=CharSet.Unicode)]
		static extern IntPtr OpenThemeData(IntPtr h, [MarshalAs(UnmanagedType.LPTStr)] string pszClassList);

		[DllImport("uxtheme.dll", CharSet=CharSet.Unicode)]
		static extern void CloseThemeData(IntPtr ht);

		[DllImport("uxtheme.dll", CharSet=CharSet.Unicode)]
		static extern void DrawThemeParentBackground(IntPtr h, IntPtr hDC, ref RECT rect);

		[DllImport("uxtheme.dll", CharSet=CharSet.Unicode)]
		static extern void DrawThemeBackground(IntPtr ht, IntPtr hd, int iPartId, int iStateId, ref RECT rect, ref RECT cliprect);

		/// <summary>
		/// LoadLibrary is used only to test that uxtheme.dll can be found before IsThemeActive is
		/// called.
		/// </summary>
		[DllImport("kernel32", EntryPoint = "LoadLibrary")]
		static extern IntPtr LoadLibrary(string lpLibFileName);

		[DllImport("kernel32", EntryPoint = "FreeLibrary")]
		public static extern bool FreeLibrary(int hLibModule);

		[DllImport("kernel32", EntryPoint = "FreeLibrary")]
		static extern bool FreeLibrary(IntPtr hLibModule);

		[StructLayout(LayoutKind.Sequential)]
		public struct SIZE
		{
			public int cx;
			public int cy;
			public SIZE(int x, int y) { cx = x; cy = y; }
		}

		/// <summary>
		/// Matches the Win32 RECT layout, where right and bottom are edges rather than sizes: a
		/// Rectangle at x 10, y 20 with width 30 and height 40 becomes left 10, top 20, right 40,
		/// bottom 60, and ToRectangle maps it back.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct RECT
		{
			public int left;
			public int top;
			public int right;
			public int bottom;
			public RECT(int l, int t, int r, int b) { left = l; top = t; right = r; bottom = b; }
			public RECT(Rectangle r) { left = r.Left; top = r.Top; right = r.Right; bottom = r.Bottom; }
			public Rectangle ToRectangle() { return Rectangle.FromLTRB(left, top, right, bottom); }
		}

		public enum ThemeSize { Min = 0, True = 1, Draw = 2 }

		public enum ETDTFlags {
			Disable = 0x00000001,
			Enable = 0x00000002,
			UseTabTexture = 0x00000004,
			EnableTabTexture = Enable | UseTabTexture,
		}

		/// <summary>
		/// Values are the uxtheme state ids for the Tab class; the readable aliases share those
		/// values, so PressedSelected equals TIS_SELECTED, which is 3.
		/// </summary>
		public enum ThemeTabState {
			TIS_NORMAL		= 1,
			TIS_HOT			= 2,
			TIS_SELECTED	= 3,
			TIS_DISABLED	= 4,
			TIS_FOCUSED		= 5,
			Normal			= TIS_NORMAL,
			Hot				= TIS_HOT,
			PressedSelected	= TIS_SELECTED,
		}

		public enum ThemeTabParts {
			TABP_TABITEM			= 1,
			TABP_TABITEMLEFTEDGE	= 2,
			TABP_TABITEMRIGHTEDGE	= 3,
			TABP_TABITEMBOTHEDGE	= 4,
			TABP_TOPTABITEM			= 5,
			TABP_TOPTABITEMLEFTEDGE	= 6,
			TABP_TOPTABITEMRIGHTEDGE = 7,
			TABP_TOPTABITEMBOTHEDGE	= 8,
			TABP_PANE				= 9,
			TABP_BODY				= 10,
			TabItemTopEdge			= TABP_TOPTABITEM,
			TabBackgroundTopHorizontal = TABP_PANE,
			TabBodyLeft				= TABP_BODY,
		}

		public enum ThemeRebarParts {
			RP_GRIPPER = 1,
			RP_GRIPPERVERT = 2,
			RP_BAND = 3,
			RP_CHEVRON = 4,
			RP_CHEVRONVERT = 5,
			RP_BACKGROUND = 6,
			Band = RP_BAND,
		}

		public enum ThemeToolbarParts {
			TP_BUTTON = 1,
			TP_DROPDOWNBUTTON = 2,
			TP_SPLITBUTTON = 3,
			TP_SPLITBUTTONDROPDOWN = 4,
			TP_SEPARATOR = 5,
			TP_SEPARATORVERT = 6,
		}

		public enum ThemeToolbarState {
			TS_NORMAL = 1,
			TS_HOT = 2,
			TS_PRESSED = 3,
			TS_DISABLED = 4,
			TS_CHECKED = 5,
			TS_HOTCHECKED = 6,
		}

		public enum ThemeButtonState {
			PBS_NORMAL = 1,
			PBS_HOT = 2,
			PBS_PRESSED = 3,
			PBS_DISABLED = 4,
			PBS_DEFAULTED = 5,
		}


		/// <summary>
		/// One cached handle per theme class; IntPtr.Zero means not opened yet or already closed,
		/// and DrawTheme draws nothing for it.
		/// </summary>
		static IntPtr hTabTheme = IntPtr.Zero;
		static IntPtr hRebarTheme = IntPtr.Zero;
		static IntPtr hToolbarTheme = IntPtr.Zero;
		static IntPtr hButtonTheme = IntPtr.Zero;

		/// <summary>
		/// The parent's background is painted first so that transparent areas of the themed part
		/// show the parent, then the part itself; drawArea is both the bounds and the clip. GetHdc
		/// locks g until ReleaseHdc, so no GDI+ drawing on g can happen between them.
		/// </summary>
		static void DrawTheme(IntPtr hWnd, IntPtr hTheme, Graphics g, Rectangle drawArea, Int32 parts, Int32 state)
		{
			if (hTheme != IntPtr.Zero) {
				RECT	r = new RECT(drawArea);
				RECT	clip = new RECT(drawArea);

				IntPtr	hdc = g.GetHdc();
				DrawThemeParentBackground(hWnd, hdc, ref r);
				DrawThemeBackground(hTheme, hdc, parts, state, ref r, ref clip);
				g.ReleaseHdc(hdc);
			}
		}

		static bool _enableTheme = false;
		static bool _gotEnableTheme = false;
		static public bool EnableTheme {
			get {
				// The probe runs only once, so later calls keep the first answer even if the
				// active theme changes.
				if (!_gotEnableTheme) {
					_gotEnableTheme = true;
					IntPtr hModule = LoadLibrary("uxtheme.dll");
					// If the DLL cannot be loaded, _enableTheme stays false; otherwise the module
					// is freed at once, and the DllImport loads uxtheme by itself when
					// IsThemeActive is called.
					if (hModule != IntPtr.Zero) {
						FreeLibrary(hModule);
						_enableTheme = (1 == IsThemeActive());
					}
				}
				return _enableTheme;
			}
		}

		static public void DrawTabBackground(IntPtr hWnd, Graphics g, Rectangle drawArea, ThemeTabParts parts, ThemeTabState state)
		{
			// The handle is reused for later calls, even with a different hWnd; if OpenThemeData
			// returns zero, the next call tries again.
			if (EnableTheme && hTabTheme == IntPtr.Zero)
				hTabTheme = OpenThemeData(hWnd, "Tab");
			DrawTheme(hWnd, hTabTheme, g, drawArea, (Int32)parts, (Int32)state);
		}

		static public void DrawRebarBackground(IntPtr hWnd, Graphics g, Rectangle drawArea, ThemeRebarParts parts)
		{
			if (EnableTheme && hRebarTheme == IntPtr.Zero)
				hRebarTheme = OpenThemeData(hWnd, "Rebar");
			// Rebar parts are drawn with state 0.
			DrawTheme(hWnd, hRebarTheme, g, drawArea, (Int32)parts, 0);
		}

		static public void DrawToolbarBackground(IntPtr hWnd, Graphics g, Rectangle drawArea, ThemeToolbarParts parts, ThemeToolbarState state)
		{
			if (EnableTheme && hToolbarTheme == IntPtr.Zero)
				hToolbarTheme = OpenThemeData(hWnd, "Toolbar");
			DrawTheme(hWnd, hToolbarTheme, g, drawArea, (Int32)parts, (Int32)state);
		}

		static public void DrawButtonBackground(IntPtr hWnd, Graphics g, Rectangle drawArea, ThemeButtonState state)
		{
			if (EnableTheme && hButtonTheme == IntPtr.Zero)
				hButtonTheme = OpenThemeData(hWnd, "Button");
			// Part id 1 is passed as the button part for every state.
			DrawTheme(hWnd, hButtonTheme, g, drawArea, 1, (Int32)state);
		}

		/// <summary>
		/// Each field is reset to zero after closing, so a second call does nothing and the next
		/// Draw call reopens its handle.
		/// </summary>
		static public void CloseThemeHandle()
		{
			if (hTabTheme != IntPtr.Zero) {
				CloseThemeData(hTabTheme);
				hTabTheme = IntPtr.Zero;
			}
			if (hRebarTheme != IntPtr.Zero) {
				CloseThemeData(hRebarTheme);
				hRebarTheme = IntPtr.Zero;
			}
			if (hToolbarTheme != IntPtr.Zero) {
				CloseThemeData(hToolbarTheme);
				hToolbarTheme = IntPtr.Zero;
			}
			if (hButtonTheme != IntPtr.Zero) {
				CloseThemeData(hButtonTheme);
				hButtonTheme = IntPtr.Zero;
			}
		}
	}
}
