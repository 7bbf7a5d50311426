/*
 * Turns Windows Forms key codes into display text for shortcuts and typed keys. Single keys go
 * through explicit switch tables that fall back to a shared KeysConverter, or through the Win32
 * MapVirtualKey call for the plain character a key produces. GetShortCutKeyCharArray uses both
 * paths: a key with no modifiers is named by ToString2, while a modified key must appear in the
 * OperatorKeys table and gets its modifier names as a prefix. Because it calls user32.dll, it only
 * runs on Windows.
 */
using System.Runtime.InteropServices;

namespace DALLALIN.RMS.POS.Components.Cores
{
	public class KeysUtil
	{
		/// <summary>
		/// Shared converter used as the fallback text source by both ToString methods; it is
		/// created in the static constructor before any method can run.
		/// </summary>
		private static System.Windows.Forms.KeysConverter _kc;

		private static readonly List<char> chars;

		/// <summary>
		/// Main keys allowed in modified shortcuts, each with its label. Top-row and numpad digits
		/// share the same label, so D1 and NumPad1 both read "1".
		/// </summary>
		private static readonly Dictionary<System.Windows.Forms.Keys, string> OperatorKeys;

		/// <summary>
		/// Adding a key that is already in the table makes Dictionary.Add throw here, and a failing
		/// static constructor leaves the whole class unusable, so each key may be listed only once.
		/// </summary>
		static KeysUtil()
		{
			chars = null;
			 OperatorKeys = new Dictionary<System.Windows.Forms.Keys, string>();
			_kc = new System.Windows.Forms.KeysConverter();
			OperatorKeys.Add(System.Windows.Forms.Keys.D0, "0");
			OperatorKeys.Add(System.Windows.Forms.Keys.D1, "1");
			OperatorKeys.Add(System.Windows.Forms.Keys.D2, "2");
			OperatorKeys.Add(System.Windows.Forms.Keys.D3, "3");
			OperatorKeys.Add(System.Windows.Forms.Keys.D4, "4");
			OperatorKeys.Add(System.Windows.Forms.Keys.D5, "5");
			OperatorKeys.Add(System.Windows.Forms.Keys.D6, "6");
			OperatorKeys.Add(System.Windows.Forms.Keys.D7, "7");
			OperatorKeys.Add(System.Windows.Forms.Keys.D8, "8");
			OperatorKeys.Add(System.Windows.Forms.Keys.D9, "9");
			OperatorKeys.Add(System.Windows.Forms.Keys.NumPad0, "0");
			OperatorKeys.Add(System.Windows.Forms.Keys.NumPad1, "1");
			OperatorKeys.Add(System.Windows.Forms.Keys.NumPad2, "2");
			OperatorKeys.Add(System.Windows.Forms.Keys.NumPad3, "3");
			OperatorKeys.Add(System.Windows.Forms.Keys.NumPad4, "4");
			OperatorKeys.Add(System.Windows.Forms.Keys.NumPad5, "5");
			OperatorKeys.Add(System.Windows.Forms.Keys.NumPad6, "6");
			OperatorKeys.Add(System.Windows.Forms.Keys.NumPad7, "7");
			OperatorKeys.Add(System.Windows.Forms.Keys.NumPad8, "8");
			OperatorKeys.Add(System.Windows.Forms.Keys.NumPad9, "9");
			OperatorKeys.Add(System.Windows.Forms.Keys.A, "A");
			OperatorKeys.Add(System.Windows.Forms.Keys.B, "B");
			OperatorKeys.Add(System.Windows.Forms.Keys.C, "C");
			OperatorKeys.Add(System.Windows.Forms.Keys.D, "D");
			OperatorKeys.Add(System.Windows.Forms.Keys.E, "E");
			OperatorKeys.Add(System.Windows.Forms.Keys.F, "F");
			OperatorKeys.Add(System.Windows.Forms.Keys.G, "G");
			OperatorKeys.Add(System.Windows.Forms.Keys.H, "H");
			OperatorKeys.Add(System.Windows.Forms.Keys.I, "I");
			OperatorKeys.Add(System.Windows.Forms.Keys.J, "J");
			OperatorKeys.Add(System.Windows.Forms.Keys.K, "K");
			OperatorKeys.Add(System.Windows.Forms.Keys.L, "L");
			OperatorKeys.Add(System.Windows.Forms.Keys.M, "M");
			OperatorKeys.Add(System.Windows.Forms.Keys.N, "N");
			OperatorKeys.Add(System.Windows.Forms.Keys.O, "O");
			OperatorKeys.Add(System.Windows.Forms.Keys.P, "P");
			OperatorKeys.Add(System.Windows.Forms.Keys.Q, "Q");
			OperatorKeys.Add(System.Windows.Forms.Keys.R, "R");
			OperatorKeys.Add(System.Windows.Forms.Keys.S, "S");
			OperatorKeys.Add(System.Windows.Forms.Keys.T, "T");
			OperatorKeys.Add(System.Windows.Forms.Keys.U, "U");
			OperatorKeys.Add(System.Windows.Forms.Keys.V, "V");
			OperatorKeys.Add(System.Windows.Forms.Keys.W, "W");
			OperatorKeys.Add(System.Windows.Forms.Keys.X, "X");
			OperatorKeys.Add(System.Windows.Forms.Keys.Y, "Y");
			OperatorKeys.Add(System.Windows.Forms.Keys.Z, "Z");
			OperatorKeys.Add(System.Windows.Forms.Keys.F1, "F1");
			OperatorKeys.Add(System.Windows.Forms.Keys.F2, "F2");
			OperatorKeys.Add(System.Windows.Forms.Keys.F3, "F3");
			OperatorKeys.Add(System.Windows.Forms.Keys.F4, "F4");
			OperatorKeys.Add(System.Windows.Forms.Keys.F5, "F5");
			OperatorKeys.Add(System.Windows.Forms.Keys.F6, "F6");
			OperatorKeys.Add(System.Windows.Forms.Keys.F7, "F7");
			OperatorKeys.Add(System.Windows.Forms.Keys.F8, "F8");
			OperatorKeys.Add(System.Windows.Forms.Keys.F9, "F9");
			OperatorKeys.Add(System.Windows.Forms.Keys.F10, "F10");
			OperatorKeys.Add(System.Windows.Forms.Keys.F11, "F11");
			OperatorKeys.Add(System.Windows.Forms.Keys.F12, "F12");
			OperatorKeys.Add(System.Windows.Forms.Keys.Home, "Home");
			OperatorKeys.Add(System.Windows.Forms.Keys.End, "End");
			OperatorKeys.Add(System.Windows.Forms.Keys.PageDown, "Page_Down");
			OperatorKeys.Add(System.Windows.Forms.Keys.PageUp, "Page_Up");
			OperatorKeys.Add(System.Windows.Forms.Keys.Insert, "Insert");
			OperatorKeys.Add(System.Windows.Forms.Keys.Delete, "Delete");
			OperatorKeys.Add(System.Windows.Forms.Keys.Left, "Left");
			OperatorKeys.Add(System.Windows.Forms.Keys.Right, "Right");
			OperatorKeys.Add(System.Windows.Forms.Keys.Up, "Up");
			OperatorKeys.Add(System.Windows.Forms.Keys.Down, "Down");
			OperatorKeys.Add(System.Windows.Forms.Keys.Oemtilde, "~");
			OperatorKeys.Add(System.Windows.Forms.Keys.OemMinus, "-");
			OperatorKeys.Add(System.Windows.Forms.Keys.Divide, "/");
			OperatorKeys.Add(System.Windows.Forms.Keys.Oemplus, "+");
			OperatorKeys.Add(System.Windows.Forms.Keys.Multiply, "*");
			OperatorKeys.Add(System.Windows.Forms.Keys.Add, "+");
			OperatorKeys.Add(System.Windows.Forms.Keys.Subtract, "-");
		}

		/// <summary>
		/// Win32 key translation: map type 2 asks for the unshifted character of a virtual key, and
		/// 0 comes back when the key has none.
		/// </summary>
		[DllImport("user32.dll")]
		private static extern int MapVirtualKey(uint uCode, uint uMapType);

		public static char KeyCodeToChar(System.Windows.Forms.Keys k)
		{
			// Keys with no character yield '\0'. A return value outside the char range, such as a
			// negative number, makes Convert.ToChar throw OverflowException.
			return Convert.ToChar(KeysUtil.MapVirtualKey((uint)k, 2u));
		}

		public static string KeyCodeToStr(System.Windows.Forms.Keys k)
		{
			char c = KeysUtil.KeyCodeToChar(k);
			string text = c.ToString();
			// Falls back to the enum name for whitespace, for line breaks, and for anything equal
			// to F1's mapping, which catches keys that translate to no character. For example,
			// Space gives "Space", Home gives "Home" and A gives "A".
			if (char.IsWhiteSpace(c) || string.IsNullOrEmpty(text) || c == '\r' || c == '\n' || c == KeysUtil.KeyCodeToChar(System.Windows.Forms.Keys.F1))
			{
				return k.ToString();
			}
			return text ?? "";
		}

		/// <summary>
		/// Maps each key to one fixed string regardless of Shift: OEM punctuation and numpad digits
		/// come from the switch, and everything else comes from the converter. Oem2 yields "?"
		/// here, whereas ToString2 yields "/" for it and keeps "?" for Shift+Oem2.
		/// </summary>
		public static string ToString(System.Windows.Forms.Keys key)
		{
			switch (key)
			{
				case System.Windows.Forms.Keys.OemMinus:
					return "-";
				case System.Windows.Forms.Keys.Oemplus:
					return "+";
				case System.Windows.Forms.Keys.Oemcomma:
					return ",";
				case System.Windows.Forms.Keys.OemPeriod:
					return ".";
				case System.Windows.Forms.Keys.Add:
					return "+";
				case System.Windows.Forms.Keys.Oem1:
					return ";";
				case System.Windows.Forms.Keys.Oem2:
					return "?";
				case System.Windows.Forms.Keys.Oem7:
					return "\"";
				case System.Windows.Forms.Keys.Oem4:
					return "(";
				case System.Windows.Forms.Keys.Oem6:
					return ")";
				case System.Windows.Forms.Keys.Oem5:
					return "=";
				case System.Windows.Forms.Keys.Subtract:
					return "-";
				case System.Windows.Forms.Keys.NumPad0:
					return "0";
				case System.Windows.Forms.Keys.NumPad1:
					return "1";
				case System.Windows.Forms.Keys.NumPad2:
					return "2";
				case System.Windows.Forms.Keys.NumPad3:
					return "3";
				case System.Windows.Forms.Keys.NumPad4:
					return "4";
				case System.Windows.Forms.Keys.NumPad5:
					return "5";
				case System.Windows.Forms.Keys.NumPad6:
					return "6";
				case System.Windows.Forms.Keys.NumPad7:
					return "7";
				case System.Windows.Forms.Keys.NumPad8:
					return "8";
				case System.Windows.Forms.Keys.NumPad9:
					return "9";
			}

			// Any key not listed, including values that carry modifier bits, gets the converter's
			// text.
			return _kc.ConvertToString(key);
		}

		/// <summary>
		/// Matches the whole key value including the Shift bit, so Shift+D1 gives "!" but Ctrl+D1
		/// matches no case and goes to the converter. Presses of modifiers alone give an empty
		/// string, so nothing is shown until a real key arrives.
		/// </summary>
		public static string ToString2(System.Windows.Forms.Keys key)
		{
			switch (key)
			{
				case System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.D1:
					return "!";
				case System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.D2:
					return "@";
				case System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.D3:
					return "#";
				case System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.D4:
					return "$";
				case System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.D5:
					return "%";
				case System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.D6:
					return "^";
				case System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.D7:
					return "&";
				case System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.D8:
					return "*";
				case System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.D9:
					return "(";
				case System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.D0:
					return ")";
				case System.Windows.Forms.Keys.Subtract:
				case System.Windows.Forms.Keys.OemMinus:
					return "-";
				case System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.OemMinus:
					return "_";
				case System.Windows.Forms.Keys.Oemtilde:
					return "`";
				case System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.Oemtilde:
					return "~";
				case System.Windows.Forms.Keys.OemBackslash:
					return "\\";
				case System.Windows.Forms.Keys.PageDown:
					return "PageDown";
				case System.Windows.Forms.Keys.PageUp:
					return "PageUp";
				case System.Windows.Forms.Keys.Divide:
					return "/";
				case System.Windows.Forms.Keys.Oem1:
					return ";";
				case System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.Oem1:
					return ":";
				case System.Windows.Forms.Keys.Oem2:
					return "/";
				case System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.Oem2:
					return "?";
				case System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.Oemcomma:
					return "<";
				case System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.OemPeriod:
					return ">";
				// OemOpenBrackets has the same value as Oem4 in the Keys enum, so this case is
				// Shift+Oem4, while Oem4 without Shift gives "(".
				case System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.OemOpenBrackets:
					return "{";
				case System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.Oem6:
					return "}";
				case System.Windows.Forms.Keys.Oem7:
					return "'";
				case System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.Oem7:
					return "\"";
				case System.Windows.Forms.Keys.Oem5:
					return "\\";
				case System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.Oem5:
					return "|";
				case System.Windows.Forms.Keys.Oemcomma:
					return ",";
				case System.Windows.Forms.Keys.Decimal:
				case System.Windows.Forms.Keys.OemPeriod:
					return ".";
				case System.Windows.Forms.Keys.Oemplus:
					return "=";
				case System.Windows.Forms.Keys.Add:
				case System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.Oemplus:
					return "+";
				case System.Windows.Forms.Keys.Oem4:
					return "(";
				case System.Windows.Forms.Keys.Oem6:
					return ")";
				case System.Windows.Forms.Keys.NumPad0:
					return "0";
				case System.Windows.Forms.Keys.NumPad1:
					return "1";
				case System.Windows.Forms.Keys.NumPad2:
					return "2";
				case System.Windows.Forms.Keys.NumPad3:
					return "3";
				case System.Windows.Forms.Keys.NumPad4:
					return "4";
				case System.Windows.Forms.Keys.NumPad5:
					return "5";
				case System.Windows.Forms.Keys.NumPad6:
					return "6";
				case System.Windows.Forms.Keys.NumPad7:
					return "7";
				case System.Windows.Forms.Keys.NumPad8:
					return "8";
				case System.Windows.Forms.Keys.NumPad9:
					return "9";
				case System.Windows.Forms.Keys.Multiply:
					return "*";
				case System.Windows.Forms.Keys.Insert:
				case System.Windows.Forms.Keys.Delete:
				case System.Windows.Forms.Keys.F1:
				case System.Windows.Forms.Keys.F2:
				case System.Windows.Forms.Keys.F3:
				case System.Windows.Forms.Keys.F4:
				case System.Windows.Forms.Keys.F5:
				case System.Windows.Forms.Keys.F6:
				case System.Windows.Forms.Keys.F7:
				case System.Windows.Forms.Keys.F8:
				case System.Windows.Forms.Keys.F9:
				case System.Windows.Forms.Keys.F10:
				case System.Windows.Forms.Keys.F11:
				case System.Windows.Forms.Keys.F12:
					return _kc.ConvertToString(key);
				// Shift or Control pressed on its own arrives either as the bare key code or with
				// its own modifier flag added, and both forms are covered here.
				case System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.ShiftKey:
				case System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.ControlKey:
				case System.Windows.Forms.Keys.ShiftKey:
				case System.Windows.Forms.Keys.ControlKey:
				case System.Windows.Forms.Keys.Control:
				case System.Windows.Forms.Keys.Shift:
					return "";
				default:
					return _kc.ConvertToString(key);
			}
		}

		public static bool IsEnterKey(System.Windows.Forms.Keys keyData)
		{
			// Compares with ==, so a value carrying any extra modifier, such as Shift+Enter,
			// returns false. Ctrl+J, LineFeed and the bare ControlKey also count as Enter.
			return keyData == System.Windows.Forms.Keys.Enter || keyData == System.Windows.Forms.Keys.LineFeed || keyData == (System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.J) || keyData == System.Windows.Forms.Keys.Return || keyData == System.Windows.Forms.Keys.ControlKey;
		}

		/// <summary>
		/// Modifiers must hold only modifier flags and KeyCode only the key, because each is tested
		/// for exact equality.
		/// </summary>
		public static string GetShortCutKeyCharArray(System.Windows.Forms.Keys Modifiers, System.Windows.Forms.Keys KeyCode)
		{
			// With no modifiers, OperatorKeys is not consulted at all, so keys missing from it
			// still get a label; for example, Oem1 gives ";".
			if (Modifiers == System.Windows.Forms.Keys.None)
			{
				return KeysUtil.ToString2(KeyCode);
			}
			// Walks the table looking for KeyCode. A key outside the table, or a modifier set not
			// listed below such as Shift alone, falls through to an empty string.
			foreach (System.Windows.Forms.Keys item in OperatorKeys.Keys)
			{
				if (Modifiers == (System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.Alt) && KeyCode == item)
				{
					// Each branch needs an exact modifier set: Control|Shift with S gives
					// "Ctrl+Shift+S", and Control|Alt with F5 gives "Ctrl+Alt+F5".
					return "Ctrl+Shif+Alt+" + OperatorKeys[item];
				}
				if (Modifiers == (System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Alt) && KeyCode == item)
				{
					return "Ctrl+Alt+" + OperatorKeys[item];
				}
				if (Modifiers == (System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) && KeyCode == item)
				{
					return "Ctrl+Shift+" + OperatorKeys[item];
				}
				if (Modifiers == (System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.Alt) && KeyCode == item)
				{
					return "Shift+Alt+" + OperatorKeys[item];
				}
				if (Modifiers == System.Windows.Forms.Keys.Control && KeyCode == item)
				{
					return "Ctrl+" + OperatorKeys[item];
				}
				if (Modifiers == System.Windows.Forms.Keys.Alt && KeyCode == item)
				{
					return "Alt+" + OperatorKeys[item];
				}
			}
			return string.Empty;
		}
	}
}
