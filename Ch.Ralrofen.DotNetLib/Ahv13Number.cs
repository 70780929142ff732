/*
 * Validates and builds dotted 16-character Ahv13 strings, in which three dots split twelve digits
 * into four groups and the sixteenth character is a check digit. The Value setter refuses null or
 * empty text through ArgumentChecker, then runs Check, which relies on IsValid. IsValid and
 * CreateValue both call GetChecksum, which strips the dots and passes the twelve digits to
 * EanNumber.GetChecksum, so both classes share one check-digit rule. A new object holds an empty
 * string until Value is set, and equality, hashing and ToString all work on that stored string.
 */
using System;

namespace Ch.Ralrofen.DotNetLib
{
    /// <summary>
    /// Represents a notational Ahv/Avs13 number which consists of 16 characters. The last digit is a checksum digit.
    /// </summary>
    [Serializable()]
    public class Ahv13Number
    {
        /// <summary>
        /// The ahv13 value
        /// </summary>
        private string val = string.Empty;
        #region constructors
        /// <summary>
        /// Parameterless Constructor
        /// </summary>
        public Ahv13Number () { }

        /// <summary>
        /// Create a new Ahv13 object.
        /// </summary>
        /// <param name="value">The ahv13 value</param>
        public Ahv13Number(string value)
        {
            // Goes through the Value setter, so an invalid argument makes the constructor throw
            // instead of returning an object.
            Value = value;
        }
        #endregion
        #region Public Member
        /// <summary>
        /// The ahv13 value
        /// </summary>
        public string Value
        {
            get
            {
                return val;
            }
            set
            {
                // check argument
                ArgumentChecker checker = new ArgumentChecker();
                checker.CheckStringNotNullOrEmpty(value, "Value");

                // Null or empty text is refused above. Anything else must pass the full
                // check-digit test before val is replaced, so a failed assignment leaves the
                // previous value in place.
                Check(value);
                val = value;
            }
        }

        #region private member
        /// <summary>
        /// checks the value if it is a valid ahv13 number
        /// </summary>
        /// <param name="ahv">the ahv number</param>
        private void Check(String ahv)
        {
            // IsValid never throws, so every kind of malformed input ends here as the same
            // InvalidAhv exception naming the value. That covers a wrong length, a non-digit and a
            // wrong check digit.
            if (!IsValid(ahv))
            {
                throw ExceptionProvider.GetException(ExceptionCreator.InvalidAhv, ahv, "value");
            }
        }

        /// <summary>
        /// Checks for valid first group
        /// </summary>
        /// <param name="val">Value which should be the first group</param>
        private static void CheckFirstGroup(string val)
        {
            int temp;

            if (val.Length != 3)
            {
                throw ExceptionProvider.GetException (ExceptionCreator.InvalidAhvPart, val, "val");
            }

            temp = Int32.Parse(val);

            if (temp < 100 || temp > 999)
            {
                throw ExceptionProvider.GetException (ExceptionCreator.InvalidAhvPart, val, "val");
            }

        }

        /// <summary>
        /// Checks for valid second group
        /// </summary>
        /// <param name="val"></param>
        private static void CheckSecondGroup(string val)
        {
            int temp;

            if (val.Length != 2)
            {
                throw ExceptionProvider.GetException (ExceptionCreator.InvalidAhvPart, val, "val");
            }

            temp = Int32.Parse(val);

            if (temp < 0 || temp > 99)
            {
                throw ExceptionProvider.GetException (ExceptionCreator.InvalidAhvPart, val, "val");
            }

        }

        /// <summary>
        /// Checks for valid third group
        /// </summary>
        /// <param name="val"></param>
        private static void CheckThirdGroup(string val)
        {
            int temp;

            if (val.Length != 3)
            {
                throw ExceptionProvider.GetException (ExceptionCreator.InvalidAhvPart, val, "val");
            }

            temp = Int32.Parse(val.Substring (0, 1));

            if (temp < 1 || temp > 8)
            {
                throw ExceptionProvider.GetException(ExceptionCreator.InvalidAhvPart, val, "val");
            }

            temp = Int32.Parse(val.Substring (1, 2));

            if (temp < 0 || temp > 93)
            {
                throw ExceptionProvider.GetException (ExceptionCreator.InvalidAhvPart, val, "val");
            }

        }

        /// <summary>
        /// Checks for valid fourth group
        /// </summary>
        /// <param name="val"></param>
        private static void CheckForthGroup(string val)
        {
            int temp;

            if (val.Length != 2)
            {
                throw ExceptionProvider.GetException (ExceptionCreator.InvalidAhvPart, val, "val");
            }

            temp = Int32.Parse(val.Substring (0, 1));

            if (temp < 0 || temp > 9)
            {
                throw ExceptionProvider.GetException(ExceptionCreator.InvalidAhvPart, val, "val");
            }

            temp = Int32.Parse(val.Substring (1, 1));

            if (temp < 1 || temp > 8)
            {
                throw ExceptionProvider.GetException(ExceptionCreator.InvalidAhvPart, val, "val");
            }
        }
        #endregion
        #endregion
        #region static Member
        /// <summary>
        /// Creates a new Ahv13 value by the given first 15 characters. The 16th character (checksum) will be calculated and added.
        /// </summary>
        /// <param name="part">The 15 first Ahv13 characters.</param>
        /// <returns>A valid Ahv13 value.</returns>
        public static string CreateValue(string part)
        {
            // GetChecksum throws for a part that is not 15 characters split by three dots into
            // twelve digits. For "123.4567.8901.2" the digit is 8, giving "123.4567.8901.28". The
            // appended text is always a single character because GetChecksum returns 0 to 9.
            string checksum = GetChecksum(part).ToString();
            return part + checksum;
        }

        /// <summary>
        /// Checks if the value is an valid Ahv13 number.
        /// </summary>
        /// <param name="ahv">Ahv13 value to check.</param>
        /// <returns>Returns true if the given value is an valid Ahv13 number, otherwise false.</returns>
        public static bool IsValid(string ahv)
        {
            int checkSum;
            try
            {
                // A null input returns false here instead of reaching GetChecksum. The length test
                // also keeps the Substring calls below within range.
                if (ahv == null || ahv.Length != 16) return false;

                checkSum = GetChecksum(ahv.Substring(0, 15));

                // The sixteenth character is parsed on its own, so a non-digit there throws a
                // FormatException that the catch below turns into false.
                return Int32.Parse(ahv.Substring(15, 1)) == checkSum;
            }
            catch
            {
                // Catches everything, including the InvalidAhvPart and InvalidEanPart exceptions
                // GetChecksum raises for a bad part, so callers only ever get true or false.
                return false;
            }
        }

        /// <summary>
        /// Calculates the checksum of the given first 15 characters of an Ahv13 value.
        /// </summary>
        /// <param name="part">Ahv13 part to check.</param>
        /// <returns>Returns the checksum digit.</returns>
        public static int GetChecksum(string part)
        {
            ArgumentChecker checker = new ArgumentChecker();
            checker.CheckNotNull(part, "part");

            // Fifteen characters are exactly twelve digits plus three dots.
            if (part.Length != 15)
            {
                throw ExceptionProvider.GetException(ExceptionCreator.InvalidAhvPart, part, "part");
            }

            // Splitting on the dot gives exactly four pieces only when the string holds exactly
            // three dots. With fewer or more dots, an InvalidAhvPart exception is thrown below.
            string[] splitted = part.Split('.');

            if (splitted.Length != 4)
            {
                throw ExceptionProvider.GetException(ExceptionCreator.InvalidAhvPart, part, "part");
            }

            // Removing three dots from 15 characters always leaves 12 characters, which matches
            // EanNumber.GetChecksum's length rule. A non-digit among them makes that call throw
            // InvalidEanPart, not InvalidAhvPart.
            string ahvPart = String.Format("{0}{1}{2}{3}", splitted[0], splitted[1], splitted[2], splitted[3]);

            // Digits are weighted 1, 3, 1, 3 from the left. "123456789012" gives 8.
            return EanNumber.GetChecksum(ahvPart);
        }
        #endregion
        #region overrides
        public override bool Equals(object obj)
        {
            // Compares the stored strings ordinally and case-sensitively, so a plain string counts
            // as equal only when it matches Value character for character, dots included.
            if (obj is Ahv13Number) return Value.Equals(((Ahv13Number)obj).Value);
            if (obj is String) return Value.Equals((String)obj);
            return false;
        }

        public override int GetHashCode()
        {
            // Hashes the same string that Equals compares, so equal Ahv13Number objects hash alike
            // and can serve as dictionary keys.
            return Value.GetHashCode();
        }

        public override string ToString()
        {
            return Value;
        }
        #endregion
        #region operators
        public static bool operator == (Ahv13Number ahv1, Ahv13Number ahv2)
        {
            // The object casts compare references with null directly. Using == on the Ahv13Number
            // operands would call this operator again and recurse without end. Two nulls are
            // equal, and a null and an object are not.
            if ((object)ahv1 == null) return (object)ahv2 == null;
            return ahv1.Equals(ahv2);
        }
        public static bool operator != (Ahv13Number ahv1, Ahv13Number ahv2)
        {
            // Defined through == so the two operators can never disagree.
            return !(ahv1 == ahv2);
        }
        public static bool operator == (String ahv1, Ahv13Number ahv2)
        {
            // Delegates to Equals on the object, which accepts a string, so the result matches
            // comparing the string with Value. A null object equals only a null string.
            if ((object)ahv2 == null) return ahv1 == null;
            return ahv2.Equals(ahv1);
        }
        public static bool operator != (String ahv1, Ahv13Number ahv2)
        {
            return !(ahv1 == ahv2);
        }
        public static bool operator == (Ahv13Number ahv1, String ahv2)
        {
            // Mirror of the overload above with the operands swapped, so either order gives the
            // same answer.
            if ((object)ahv1 == null) return ahv2 == null;
            return ahv1.Equals(ahv2);
        }
        public static bool operator != (Ahv13Number ahv1, String ahv2)
        {
            return !(ahv1 == ahv2);
        }
        #endregion
    }
}
