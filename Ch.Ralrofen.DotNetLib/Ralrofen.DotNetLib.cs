/*
 * Defines three value types for Swiss billing identifiers, and each one checks its input in its
 * own Value setter so that a constructed instance holds an accepted value. ZsrNumber accepts a
 * clearing number in a compact or a spaced form, remembers which form came in, and compares two
 * numbers through their compact form so that the form does not matter. EsrNumber holds a reference
 * number whose last digit must equal a recursive modulo-10 check digit computed over the other
 * digits. StringID wraps a non-empty string that may be set only once afterwards, while it is
 * still null.
 */
using System;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.Security;
namespace Ch.Ralrofen.DotNetLib {
	#region ZsrNumber
	/// <summary>
	/// Kapselt eine ZSR (Zahlstellen-Register) Nummer inklusive Prüfsummenvalidierungen.
	/// </summary>
	[Serializable]
	public class ZsrNumber  {
		/// <summary>
		/// Compact form: one uppercase ASCII letter and six digits, e.g. "A123456"; lowercase
		/// letters do not match.
		/// </summary>
		static readonly Regex regexNarrow = new Regex(@"^[A-Z]\d\d\d\d\d\d$",RegexOptions.Singleline);
		/// <summary>
		/// Spaced form of the same seven characters, e.g. "A 1234.56"; ToNarrow and ToWide rely on
		/// these exact character positions.
		/// </summary>
		static readonly Regex regexWide = new Regex(@"^[A-Z] \d\d\d\d\.\d\d$",RegexOptions.Singleline);
		private string val = string.Empty;
		/// <summary>
		/// Chosen anew by every Value set, so that ToString() returns the number in the form it was
		/// given.
		/// </summary>
		private ZsrFormat format = ZsrFormat.Narrow;

		/// <summary>
		/// Erstellt eine neue ZsrNumber.
		/// </summary>
		public ZsrNumber() {
		}

		/// <summary>
		/// Erstellt eine neue ZsrNumber mit dem übergebenen Wert.
		/// </summary>
		/// <param name="value">Wert der ZsrNumber</param>
		public ZsrNumber(string value) {
			Value = value;
		}

		/// <summary>
		/// ZSR als String-Rohwert (mit beliebiger Formatierung).
		/// </summary>
		public string Value {
			get {
				return val;
			}
			set {
				// The null test has to come before Check, because IsValid would simply return
				// false for null and the caller would get the invalid-number error rather than a
				// null-argument one.
				new ArgumentChecker().CheckNotNull(value,"Value");
				this.Check(value);
				this.val = value;
				// A value that reached this line passed Check, so if it is not compact it must be
				// spaced.
				this.format = IsNarrow(val) ? ZsrFormat.Narrow : ZsrFormat.Wide;
			}
		}

		/// <summary>
		/// Formatierung der ZSR.
		/// </summary>
		public ZsrFormat Format {
			get {
				return this.format;
			}
		}
		
		private void Check(string zsr) {
			if(!IsValid(zsr)) {
				throw ExceptionProvider.GetException(ExceptionCreator.InvalidZsr,zsr,"value");
			}
		}

		private string ToNarrow(string zsr) {
			if(IsNarrow(zsr)) {
				return zsr;
			}
			// Keeps the letter (index 0), the four digits at 2..5 and the two at 7..8, dropping
			// the space and the dot: "A 1234.56" becomes "A123456".
			return zsr.Substring(0,1) + zsr.Substring(2,4) + zsr.Substring(7,2); //halb
		}
		
		private string ToWide(string zsr) {
			if(IsWide(zsr)) {
				return zsr;
			}
			// Inserts a space after the letter and a dot after the fourth digit: "A123456" becomes
			// "A 1234.56".
			return zsr.Substring(0,1) + " " + zsr.Substring(1,4) + "." + zsr.Substring(5,2); //breit
		}

		/// <summary>
		/// Gibt true falls die angegebene ZSR im halben Format (a999999) vorliegt. False andernfalls.
		/// </summary>
		private static bool IsNarrow(string zsr) {
			return regexNarrow.IsMatch(zsr);
		}

		/// <summary>
		/// Gibt true falls die angegebene ZSR im breiten Format (a 9999.99) vorliegt. False andernfalls.
		/// </summary>
		private static bool IsWide(string zsr) {
			return regexWide.IsMatch(zsr);
		}
		
		/// <summary>
		/// Gibt true genau dann wenn die übergebene ZSR gültig ist, das heisst wenn folgendes Format vorliegt:
		/// halb: a999999
		/// breit: a 9999.99
		/// </summary>
		public static bool IsValid(string zsr) {
			if(zsr == null) {
				return false;
			}
			// Both patterns are anchored, so surrounding blanks or extra digits make the value
			// invalid.
			return IsNarrow(zsr) || IsWide(zsr);
		}
		
		/// <summary>
		/// Gibt true genau dann wenn das übergebene Objekt eine gleichwertige ZSR hat. Format ist hierbei egal, so dass zwei Werte mit unterschiedlichem Format als Equals liefern.
		/// </summary>
		public override bool Equals(object obj) {
			if(obj is ZsrNumber) {
				// Comparing the compact forms makes "A123456" equal to "A 1234.56".
				string num1 = this.ToString(ZsrFormat.Narrow);
				string num2 = ((ZsrNumber)obj).ToString(ZsrFormat.Narrow);
				return num1.Equals(num2);
			} else if(obj is string) {
				// The string is passed straight to the constructor, so a string that is not a
				// valid number makes Equals throw instead of returning false, unlike operator ==
				// for strings, which tests IsValid first.
				ZsrNumber zsr = new ZsrNumber((string)obj);
				string num1 = this.ToString(ZsrFormat.Narrow);
				string num2 = zsr.ToString(ZsrFormat.Narrow);
				return num1.Equals(num2);
			} else {
				return false;
			}
		}

		/// <summary>
		/// Hashcode.
		/// </summary>
		public override int GetHashCode() {
			// Only an instance made with the parameterless constructor can hold a value that fails
			// validation; in that case the raw string is hashed.
			if(!IsValid(val)) {
				return Value.GetHashCode();
			}
			// Hashes the compact form so that both forms of one number hash alike, matching
			// Equals.
			return this.ToString(ZsrFormat.Narrow).GetHashCode();
		}
		
		/// <summary>
		/// String-Repräsentation der ZSR, wird im eingestellten Standard-Format ausgegeben.
		/// </summary>
		public override string ToString() {
			return this.ToString(this.format);
		}

		/// <summary>
		/// String-Repräsentation der ZSR im definierten Format.
		/// </summary>
		public string ToString(ZsrFormat format) {
			// Like GetHashCode, an empty value from the parameterless constructor is used as it is.
			if(!IsValid(this.Value)) {
				return this.Value;
			}
			if(format == ZsrFormat.Narrow) {
				return ToNarrow(this.Value);
			}
			return ToWide(this.Value);
		}
		
		/// <summary>
		/// Equal-Operator.
		/// </summary>
		public static bool operator ==(ZsrNumber zsr1, ZsrNumber zsr2) {
			// The is-Object tests check for null without calling this overloaded operator, which
			// would otherwise recurse.
			if(zsr1 is Object && zsr2 is Object) {
				string num1 = zsr1.ToString(ZsrFormat.Narrow);
				string num2 = zsr2.ToString(ZsrFormat.Narrow);
				return num1.Equals(num2);
			} else {
				// Reached when at least one side is null: true only when both are null.
				return zsr1 is Object == zsr2 is Object;
			}
		}
		
		/// <summary>
		/// Not-Equal-Operator.
		/// </summary>
		public static bool operator !=(ZsrNumber zsr1, ZsrNumber zsr2) {
			return !(zsr1 == zsr2);
		}
		
		/// <summary>
		/// Equal-Operator.
		/// </summary>
		public static bool operator ==(string zsr1, ZsrNumber zsr2) {
			if(zsr2 is Object) {
				// An invalid string compares unequal here instead of throwing from the
				// constructor.
				if(ZsrNumber.IsValid(zsr1)) {
					ZsrNumber z1 = new ZsrNumber(zsr1);
					string num2 = zsr2.ToString(ZsrFormat.Narrow);
					string num1 = z1.ToString(ZsrFormat.Narrow);
					return num2.Equals(num1);
				} else {
					return false;
				}
			} else {
				// A null ZsrNumber equals only a null string.
				return zsr1 == null;
			}
		}
		
		/// <summary>
		/// Not-Equal-Operator.
		/// </summary>
		public static bool operator !=(string zsr1, ZsrNumber zsr2) {
			return !(zsr1 == zsr2);
		}
		
		/// <summary>
		/// Equal-Operator.
		/// </summary>
		public static bool operator ==(ZsrNumber zsr1, string zsr2) {
			if(zsr1 is Object) {
				if(ZsrNumber.IsValid(zsr2)) {
					ZsrNumber z2 = new ZsrNumber(zsr2);
					string num1 = zsr1.ToString(ZsrFormat.Narrow);
					string num2 = z2.ToString(ZsrFormat.Narrow);
					return num1.Equals(num2);
				} else {
					return false;
				}
			} else {
				// Mirror of the string-first operator: a null ZsrNumber equals only a null string.
				return zsr2 == null;
			}
		}
		
		/// <summary>
		/// Not-Equal-Operator.
		/// </summary>
		public static bool operator !=(ZsrNumber zsr1, string zsr2) {
			return !(zsr1 == zsr2);
		}
	}
	#endregion
	
	#region EsrNumber
	/// <summary>
	/// Kapselt eine ESR (Einzahlungsschein mit Referenznummer) Nummer inklusive Prüfsummenvalidierungen.
	/// </summary>
	[Serializable]
	public class EsrNumber {
		private string esr = string.Empty;
		
		/// <summary>
		/// Erstellt eine neue EsrNumber.
		/// </summary>
		public EsrNumber() {
		}
		
		/// <summary>
		/// Erstelle eine neue EsrNumber mit dem übergebenen Wert.
		/// </summary>
		/// <param name="value">Wert der EsrNumber</param>
		public EsrNumber(string value) {
			Value = value;
		}
		
		/// <summary>
		/// ESR (mit Prüfziffer).
		/// </summary>
		public string Value {
			get {
				return esr;
			}
			set {
				// The empty check is needed because IsValid needs at least one character to serve
				// as the check digit.
				new ArgumentChecker().CheckStringNotNullOrEmpty(value,"value");
				this.Check(value);
				this.esr = value;
			}
		}

		private void Check(string esr) {
			if(!IsValid(esr)) {
				throw ExceptionProvider.GetException(ExceptionCreator.InvalidEsr,esr,"esr");
			}
		}
		
		/// <summary>
		/// Walks the digits from left to right, carrying a state value: at each digit the state
		/// becomes mods[(digit + state) % 10]; after the last digit the check digit is (10 - state)
		/// % 10. For "12": digit 1 gives mods[1] = 9, digit 2 gives mods[(2+9)%10] = mods[1] = 9,
		/// and the result is (10-9)%10 = 1. Recursion depth equals the string length.
		/// </summary>
		private static int GetChecksum(string esr, int pos, int last, int[] mods) {
			if(pos == esr.Length) {
				return (10-last) % 10;
			} else {
				string cur = esr.Substring(pos,1);
				// A character that is not a digit makes int.Parse throw; IsValid catches that,
				// while the public GetChecksum passes it on.
				int num = int.Parse(cur);
				int carry = (num+last) % 10;
				int nextCarry = mods[carry];
				return GetChecksum(esr,pos+1,nextCarry,mods);
			}
		}

		/// <summary>
		/// Erstellt einen ES mit dem gegebenen Nutzteil; die Prüfziffer wird automatisch ermittelt.
		/// </summary>
		/// <param name="part">Nutzteil des ES (ohne Prüfziffer).</param>
		public static string CreateValue(string part) {
			string mod = EsrNumber.GetChecksum(part).ToString();
			// The check digit is always one character, so e.g. "12" becomes "121".
			return part + mod;
		}
		
		/// <summary>
		/// Gibt true genau dann wenn die übergebene Referenznummer (wie im ES benutzt) gültig ist.
		/// </summary>
		public static bool IsValid(string esr) {
			try {
				if(esr == null || esr.Length == 0) {
					return false;
				}
				// Splits the value into the payload and its last character, the check digit given
				// with it; "121" gives payload "12" and check digit 1, which matches the computed
				// 1.
				string valESR = esr.Substring(0,esr.Length-1);
				int prCheck = int.Parse(esr.Substring(esr.Length-1,1));
				int gen = GetChecksum(valESR);
				return prCheck == gen;
			} catch(Exception) {
				return false;
			}			
		}

		/// <summary>
		/// Gibt die Prüfziffer der ESR zurück.
		/// </summary>
		/// <param name="esr">Der Nutzteil (ohne Prüfziffer) des ES.</param>
		/// <returns>Die Prüfziffer des angegebenen Teils (eine ein-stellige Zahl von 0-9).</returns>
		public static int GetChecksum(string esr) {
			new ArgumentChecker().CheckStringNotNullOrEmpty(esr,"esr");
			// The table is a permutation of 0..9, so two different states always lead to different
			// next states.
			int[] mods = new int[]{0,9,4,6,8,2,7,1,3,5};
			return GetChecksum(esr,0,0,mods);
		}

		/// <summary>
		/// Gibt true falls das übergebene Objekt, gleich wie das aktuelle ist.
		/// </summary>
		public override bool Equals(object obj) {
			if(obj is EsrNumber) {
				// Raw strings are compared exactly, with no normalising of leading zeros or
				// blanks.
				return Value.Equals(((EsrNumber)obj).Value);
			} else if(obj is string) {
				return Value.Equals((string)obj);
			} else {
				return false;
			}
		}

		/// <summary>
		/// Hashcode (basierend auf dem Stringwert).
		/// </summary>
		public override int GetHashCode() {
			return Value.GetHashCode();
		}
		
		/// <summary>
		/// String-Repräsentation der ESR (entspricht dem Rohwert).
		/// </summary>
		public override string ToString() {
			return this.Value;
		}

		/// <summary>
		/// Equal-Operator.
		/// </summary>
		public static bool operator ==(EsrNumber esr1, EsrNumber esr2) {
			if(esr1 is Object && esr2 is Object) {
				return esr1.Equals(esr2);
			} else {
				return esr1 is Object == esr2 is Object;
			}
		}
		
		/// <summary>
		/// Not-Equal-Operator.
		/// </summary>
		public static bool operator !=(EsrNumber esr1, EsrNumber esr2) {
			return !(esr1 == esr2);
		}
		
		/// <summary>
		/// Equal-Operator.
		/// </summary>
		public static bool operator ==(string esr1, EsrNumber esr2) {
			if(esr2 is Object) {
				// Delegates to Equals, which compares the raw string; a null string compares
				// unequal because it is not a string instance.
				return esr2.Equals(esr1);
			} else {
				return esr1 == null;
			}
		}

		/// <summary>
		/// Not-Equal-Operator.
		/// </summary>
		public static bool operator !=(string esr1, EsrNumber esr2) {
			return !(esr1 == esr2);
		}
		
		/// <summary>
		/// Equal-Operator.
		/// </summary>
		public static bool operator ==(EsrNumber esr1, string esr2) {
			if(esr1 is Object) {
				return esr1.Equals(esr2);
			} else {
				return esr2 == null;
			}
		}

		/// <summary>
		/// Not-Equal-Operator.
		/// </summary>
		public static bool operator !=(EsrNumber esr1, string esr2) {
			return !(esr1 == esr2);
		}
	}
	#endregion
	
	#region Id-Types
	/// <summary>
	/// Kapselt eine Id, die durch einen String repräsentiert werden kann.
	/// In der Regel sollte generischeId verwendet werden.
	/// StringIDs werden als Basis für andere fachliche IDs verwendet.
	/// Diese Klasse stellt alles notwendige zum Erstellen einer eigenen ID zur Verfügung.
	/// </summary>
	[Serializable]
	public class StringID {
		private string id;

		/// <summary>
		/// Erstellt eine neue Id auf Basis des angebenen Strings.
		/// </summary>
		public StringID(string id) {
			// Public instances always start with a non-empty id, so Deserializing is false for
			// them and Value stays read-only.
			new ArgumentChecker().CheckStringNotNullOrEmpty(id,"id");
			this.id = id;
		}

		/// <summary>
		/// Gibt true wenn die ID innerhalb der deserialization instanziert wird. Für Ressourcen, die serialisiert werden können, sollten save set-Methoden der einzelnen Member angeboten werden.
		/// </summary>
		protected virtual bool Deserializing {
			get {
				// Only the protected constructor, or a setter call passing null, leaves id null.
				return id == null;
			}
		}
		
		/// <summary>
		/// Erstellt eine Id für Deserialisierung. Darf nicht verwendet werden um eine neue Instanz anzulegen.
		/// </summary>
		protected StringID() {
			this.id=null;
		}

		/// <summary>
		/// Zugriff auf die interne Realisierung der ID. Das Property kann in der Regel nicht verwendet. Sollen mehr Informationen vorhanden sein kann die Klasse von StringID erben und zusätzliche Felder anbieten.
		/// </summary>
		public string Value {
			get {
				return this.id;
			}
			set {
				// Once id holds a non-null value, every further set throws; setting null keeps the
				// instance settable.
				if(!this.Deserializing) {
					throw new NotSupportedException();
				}
				this.id=value;
			}
		}
		
		/// <summary>
		/// ToString: gibt den internen wert zurück
		/// </summary>
		public override string ToString() {
			return this.id.ToString();
		}

		/// <summary>
		/// Gibt true wenn sich die IDs entsprechen.
		/// </summary>
		public override bool Equals(object obj) {
			if(obj is StringID) {
				return this.id.Equals(((StringID)obj).id);
			} else if(obj is string) {
				// Matches only a string with exactly the same characters, as string.Equals
				// compares ordinally.
				return this.id.Equals(obj);
			} else {
				return false;
			}
		}

		/// <summary>
		/// GetHashCode anhand der internen Realisation.
		/// </summary>
		public override int GetHashCode() {
			return this.id.GetHashCode();
		}
		
		/// <summary>
		/// Equal-Operator.
		/// </summary>
		public static bool operator ==(StringID stringid1, StringID stringid2) {
			if(stringid1 is Object) {
				// A null stringid2 yields false here because Equals returns false for null.
				return stringid1.Equals(stringid2);
			} else {
				// Reached only when stringid1 is null: true only when stringid2 is null as well.
				return stringid2 is Object == stringid1 is Object;
			}
		}
		
		/// <summary>
		/// Not-Equal-Operator.
		/// </summary>
		public static bool operator !=(StringID stringid1, StringID stringid2) {
			return !(stringid1 == stringid2);
		}
		
	}

	#endregion
}//namespace
