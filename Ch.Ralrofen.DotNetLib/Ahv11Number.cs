/*
 * Holds an eleven-digit AHV number as a 14-character string: the dotted form ddd.dd.ddd.dd
 * followed by a check digit. A value is accepted only after it passes validation. The constructor
 * and the Value setter go through Check and IsValid, which split off the last character and
 * recompute it with GetChecksum. GetChecksum splits the 13-character prefix on dots and runs the
 * four group checks before weighting the digits. CreateValue uses the same checksum to complete a
 * prefix. Equality, hashing and the operators all compare the stored string, so an instance also
 * equals a plain string with the same text.
 */
using System;

namespace Ch.Ralrofen.DotNetLib
{
	/// <summary>
	/// Stellt eine 11-ziffrige AHV-Nummer nach dem Beschluss der EAM-Konferenz vom 6. März 2003 dar (http://www.bsv.admin.ch/versicherungsnummer/org/data/06.pdf)
	/// </summary>
	[Serializable]
	public class Ahv11Number
	{
		#region Fields
		/// <summary>
		/// Starts empty so that an instance built without arguments still has a non-null Value.
		/// Only the setter replaces it, and only with a string that passed validation.
		/// </summary>
		private string val = string.Empty;
		#endregion

		#region Construction and Destruction
		/// <summary>
		/// Erstellt ein neues Objekt vom Typ <see cref="Ahv11Number"/>.
		/// </summary>
		public Ahv11Number()
		{
		}

		/// <summary>
		/// Erstellt ein neues Objekt vom Typ <see cref="Ahv11Number"/>.
		/// </summary>
		/// <param name="value">Wert der AHV.</param>
		public Ahv11Number(string value)
		{
			// Runs the validating setter, so an invalid argument throws here and no instance is
			// produced.
			this.Value = value;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gibt den Wert der AHV Nummer zurück.
		/// </summary>
		public string Value
		{
			get
			{
				return val;
			}
			set
			{
				// The non-empty check runs first and Check then rejects anything IsValid refuses.
				// val is assigned only after both pass, so a failed assignment keeps the previous
				// value.
				ArgumentChecker a = new ArgumentChecker();
				a.CheckStringNotNullOrEmpty(value, "Value");
				Check(value);
				val = value;
			}
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Prüft ein AHV
		/// </summary>
		/// <param name="ahv"></param>
		private void Check(string ahv)
		{
			if (!IsValid(ahv))
			{
				throw ExceptionProvider.GetException(ExceptionCreator.InvalidAhv, ahv, "value");
			}
		}

		/// <summary>
		/// Prüft die Gruppe 1
		/// </summary>
		/// <param name="val"></param>
		private static void CheckFirstGroup(string val)
		{
			int i;
			// Length is checked before parsing so the range test sees exactly three characters.
			// The lower bound of 100 rejects a leading zero such as "099".
			if (val.Length != 3)
			{
				throw ExceptionProvider.GetException(ExceptionCreator.InvalidAhvPart, val, "val");
			}

			i = int.Parse(val);

			if (i < 100 || i > 999)
			{
				throw ExceptionProvider.GetException(ExceptionCreator.InvalidAhvPart, val, "val");
			}
		}

		/// <summary>
		/// Prüft die Gruppe 2
		/// </summary>
		/// <param name="val"></param>
		private static void CheckSecondGroup(string val)
		{
			int i;
			// Two characters in the range 0 to 99. After the length check, a negative such as "-1"
			// fails the range, and non-digits fail in int.Parse.
			if (val.Length != 2)
			{
				throw ExceptionProvider.GetException(ExceptionCreator.InvalidAhvPart, val, "val");
			}

			i = int.Parse(val);

			if (i < 0 || i > 99)
			{
				throw ExceptionProvider.GetException(ExceptionCreator.InvalidAhvPart, val, "val");
			}
		}

		/// <summary>
		/// Prüft die Gruppe 3
		/// </summary>
		/// <param name="val"></param>
		private static void CheckThirdGroup(string val)
		{
			int i;
			if (val.Length != 3)
			{
				throw ExceptionProvider.GetException(ExceptionCreator.InvalidAhvPart, val, "val");
			}

			// The first digit must be 1 to 8 and the last two digits at most 93. For "678" that is
			// 6 and 78, both accepted.
			i = int.Parse(val.Substring(0, 1));

			if (i < 1 || i > 8)
			{
				throw ExceptionProvider.GetException(ExceptionCreator.InvalidAhvPart, val, "val");
			}

			i = int.Parse(val.Substring(1, 2));

			if (i < 0 || i > 93)
			{
				throw ExceptionProvider.GetException(ExceptionCreator.InvalidAhvPart, val, "val");
			}
		}

		/// <summary>
		/// Prüft die Gruppe 4
		/// </summary>
		/// <param name="val"></param>
		private static void CheckForthGroup(string val)
		{
			int i;
			if (val.Length != 2)
			{
				throw ExceptionProvider.GetException(ExceptionCreator.InvalidAhvPart, val, "val");
			}

			// The first digit may be 0 to 9, but the second must be 1 to 8.
			i = int.Parse(val.Substring(0, 1));

			if (i < 0 || i > 9)
			{
				throw ExceptionProvider.GetException(ExceptionCreator.InvalidAhvPart, val, "val");
			}

			i = int.Parse(val.Substring(1, 1));

			if (i < 1 || i > 8)
			{
				throw ExceptionProvider.GetException(ExceptionCreator.InvalidAhvPart, val, "val");
			}
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Gibt eine gültige Ahv zurück.
		/// </summary>
		/// <param name="part"></param>
		/// <returns></returns>
		public static string CreateValue(string part)
		{
			string check = GetChecksum(part).ToString();
			// A remainder of 1 gives check digit 10, which no one-character check digit can hold:
			// such a prefix has no valid AHV number.
			if (check.Length != 1)
			{
				throw ExceptionProvider.GetException(ExceptionCreator.InvalidAhvPart, part, "part");
			}
			return part + check;
		}

		/// <summary>
		/// Gibt an, ob eine Ahv gültig ist
		/// </summary>
		/// <param name="ahv"></param>
		/// <returns></returns>
		public static bool IsValid(string ahv)
		{
			// Any exception from GetChecksum or the final parse becomes false, for example a bad
			// group or a non-digit check character, so this method never throws.
			try
			{
				if (ahv == null)
				{
					return false;
				}

				if (ahv.Length != 14)
				{
					return false;
				}
				// The first 13 characters are the dotted prefix, and the 14th is the check digit
				// compared against the recomputed value.
				int check = GetChecksum(ahv.Substring(0, 13));

				return int.Parse(ahv.Substring(13, 1)) == check;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Ermittelt die Prüfziffer
		/// </summary>
		/// <param name="part"></param>
		/// <returns></returns>
		public static int GetChecksum(string part)
		{
			ArgumentChecker a = new ArgumentChecker();
			a.CheckNotNull(part, "part");
			if (part.Length != 13)
			{
				throw ExceptionProvider.GetException(ExceptionCreator.InvalidAhvPart, part, "part");
			}

			// The length of 13 and the group checks, which demand lengths 3, 2, 3 and 2, force the
			// dots to sit at positions 3, 6 and 10. The fixed indices in the sum below rely on
			// that.
			string[] groups = part.Split('.');

			if (groups.Length != 4)
			{
				throw ExceptionProvider.GetException(ExceptionCreator.InvalidAhvPart, part, "part");
			}

			try
			{
				CheckFirstGroup(groups[0]);
				CheckSecondGroup(groups[1]);
				CheckThirdGroup(groups[2]);
				CheckForthGroup(groups[3]);

				int sum = int.Parse(part.Substring(0, 1)) * 5 +
					int.Parse(part.Substring(1, 1)) * 4 +
					int.Parse(part.Substring(2, 1)) * 3 +

					int.Parse(part.Substring(4, 1)) * 2 +
					int.Parse(part.Substring(5, 1)) * 7 +
					int.Parse(part.Substring(7, 1)) * 6 +
					int.Parse(part.Substring(8, 1)) * 5 +
					int.Parse(part.Substring(9, 1)) * 4 +

					int.Parse(part.Substring(11, 1)) * 3 +
					int.Parse(part.Substring(12, 1)) * 2;

				// 197 % 11 is 10, so the check digit is (11 - 10) % 11 = 1. The outer modulo turns
				// a remainder of 0 into 0 rather than 11.
				return (11 - (sum % 11)) % 11;
			}
			catch (FormatException)
			{
				throw ExceptionProvider.GetException(ExceptionCreator.InvalidAhvPart, part, "part");
			}
		}
		#endregion

		#region Overrides
		/// <summary>
		/// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
		/// </summary>
		/// <returns>
		/// true if the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>; otherwise, false.
		/// </returns>
		/// <param name="obj">The <see cref="T:System.Object"/> to compare with the current <see cref="T:System.Object"/>. </param><filterpriority>2</filterpriority>
		public override bool Equals(object obj)
		{
			if (obj is Ahv11Number)
			{
				// Uses ordinary string equality on the stored texts, so both sides must use the
				// same dotted format to match.
				return this.Value.Equals(((Ahv11Number)obj).Value);
			}
			else if (obj is string)
			{
				return this.Value.Equals((string)obj);
			}
			return false;
		}

		/// <summary>
		/// Serves as a hash function for a particular type. <see cref="M:System.Object.GetHashCode"/> is suitable for use in hashing algorithms and data structures like a hash table.
		/// </summary>
		/// <returns>
		/// A hash code for the current <see cref="T:System.Object"/>.
		/// </returns>
		/// <filterpriority>2</filterpriority>
		public override int GetHashCode()
		{
			// Hashes the same string that Equals compares, so equal instances share a hash code.
			return Value.GetHashCode();
		}

		/// <summary>
		/// Converts to a string.
		/// </summary>
		/// <returns>
		/// A string that represents the current <see cref="T:System.Object"/>.
		/// </returns>
		/// <filterpriority>2</filterpriority>
		public override string ToString()
		{
			return Value;
		}
		#endregion

		#region Operators
		/// <summary>
		/// Stellt eine Gleichstellung zwischen zwei Objekten dar.
		/// </summary>
		/// <param name="ahv1"></param>
		/// <param name="ahv2"></param>
		/// <returns></returns>
		public static bool operator ==(Ahv11Number ahv1, Ahv11Number ahv2)
		{
			// The cast to object avoids calling this operator recursively. Two nulls are equal,
			// while a null and a non-null are not.
			if ((object)ahv1 == null)
			{
				return (object)ahv2 == null;
			}
			return ahv1.Equals(ahv2);
		}

		/// <summary>
		/// Stellt eine Ungleichheit zwischen zwei Objekten dar.
		/// </summary>
		/// <param name="ahv1"></param>
		/// <param name="ahv2"></param>
		/// <returns></returns>
		public static bool operator !=(Ahv11Number ahv1, Ahv11Number ahv2)
		{
			return !(ahv1 == ahv2);
		}

		/// <summary>
		/// Stellt eine Gleichstellung zwischen zwei Objekten dar.
		/// </summary>
		/// <param name="ahv1"></param>
		/// <param name="ahv2"></param>
		/// <returns></returns>
		public static bool operator ==(string ahv1, Ahv11Number ahv2)
		{
			if ((object)ahv2 == null)
			{
				return ahv1 == null;
			}
			// A non-null instance compares through Equals(object), which handles the string case
			// and returns false for a null string.
			return ahv2.Equals(ahv1);
		}

		/// <summary>
		/// Stellt eine Ungleichheit zwischen zwei Objekten dar.
		/// </summary>
		/// <param name="ahv1"></param>
		/// <param name="ahv2"></param>
		/// <returns></returns>
		public static bool operator !=(string ahv1, Ahv11Number ahv2)
		{
			return !(ahv1 == ahv2);
		}

		/// <summary>
		/// Stellt eine Gleichstellung zwischen zwei Objekten dar.
		/// </summary>
		/// <param name="ahv1"></param>
		/// <param name="ahv2"></param>
		/// <returns></returns>
		public static bool operator ==(Ahv11Number ahv1, string ahv2)
		{
			if ((object)ahv1 == null)
			{
				return ahv2 == null;
			}
			return ahv1.Equals(ahv2);
		}

		/// <summary>
		/// Stellt eine Ungleichheit zwischen zwei Objekten dar.
		/// </summary>
		/// <param name="ahv1"></param>
		/// <param name="ahv2"></param>
		/// <returns></returns>
		public static bool operator !=(Ahv11Number ahv1, string ahv2)
		{
			return !(ahv1 == ahv2);
		}
		#endregion
	}
}
