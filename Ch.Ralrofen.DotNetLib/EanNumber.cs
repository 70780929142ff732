/*
 * Holds and checks 13-digit EAN values whose last digit is a check digit over the first twelve.
 * The Value setter refuses null or empty text, then Check calls IsValid, which recomputes the
 * digit with GetChecksum. CreateValue uses the same method to append a digit. Ahv13Number also
 * computes its check digit through GetChecksum, so changing the weighting changes both number
 * types. Equality, hashing and ToString rest on the stored string, which is empty until Value is
 * set.
 */
using System;

namespace Ch.Ralrofen.DotNetLib
{
    /// <summary>
    /// Represents an Ean number value. An ean number consists of 13 digits.
    /// The last digit is a checksum digit. 
    /// </summary>
    [Serializable()]
    public class EanNumber
    {
        #region Local Vars
        /// <summary>
        /// The internal ean number value
        /// </summary>
        private string val = string.Empty;
        #endregion
        #region constructors
        /// <summary>
        /// Parameterless constructor
        /// </summary>
        public EanNumber() { }

        /// <summary>
        /// Create a new Ean object.
        /// </summary>
        /// <param name="value">The valid number value.</param>
        public EanNumber(string value)
        {
            // Routed through the setter, so invalid text throws here and no object is returned.
            Value = value;
        }
        #endregion
        #region Public memebr
        /// <summary>
        /// The ean number value as string.
        /// </summary>
        public String Value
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

                // val is only replaced after the check passes, so a rejected assignment keeps the
                // old value.
                Check(value);
                val = value;
            }
        }

        #region private member
        /// <summary>
        /// Checks the given ean value
        /// </summary>
        /// <param name="ean">the ean value</param>
        private void Check(String ean)
        {
            if (!IsValid(ean))
            {
                // Every failure IsValid reports surfaces as the one InvalidEan exception. That
                // covers a wrong length, a non-digit and a wrong check digit.
                throw ExceptionProvider.GetException(ExceptionCreator.InvalidEan, ean, "value");
            }
        }
        #endregion
        #endregion
        #region Static Member
        /// <summary>
        /// Returns an Ean number by the given first 12 digits. The 13th (checksum) digit will be calculated and added.
        /// </summary>
        /// <param name="part">The first 12 digits of an Ean number.</param>
        /// <returns>A valid EAN number as string.</returns>
        public static string CreateValue(string part)
        {
            // For "123456789012" the digit is 8, giving "1234567890128". A part that is not twelve
            // digits makes GetChecksum throw.
            string checksum = GetChecksum(part).ToString();
            return part + checksum;
        }

        /// <summary>
        /// Checks if the given value is an valid Ean number value.
        /// </summary>
        /// <param name="ean">The value to check.</param>
        /// <returns>Returns true if the value is an valid Ean number, otherwise false.</returns>
        public static bool IsValid(String ean)
        {
            int checkSum;
            try
            {
                // Length is tested first so the Substring calls below always get a string long
                // enough for them.
                if (ean == null || ean.Length != 13)
                    return false;

                checkSum = GetChecksum(ean.Substring(0, 12));

                // The last character is parsed alone. A non-digit throws a FormatException that
                // the catch turns into false.
                return Int32.Parse(ean.Substring(12, 1)) == checkSum;
            }
            catch
            {
                // Also swallows the InvalidEanPart exception that GetChecksum throws for a
                // non-digit among the first twelve, so IsValid reports false instead of throwing.
                return false;
            }
        }

        /// <summary>
        /// Returns the checksum digit (13th) of the given first 12 digits of an Ean number.
        /// </summary>
        /// <param name="part">The Ean number part to check.</param>
        /// <returns>The checksum digit.</returns>
        public static int GetChecksum(String part)
        {
            // checking the argument
            ArgumentChecker checker = new ArgumentChecker();
            checker.CheckNotNull(part, "part");

            // Checked before the Substring calls, which would otherwise throw
            // ArgumentOutOfRangeException for a short string instead of InvalidEanPart.
            if (part.Length != 12)
            {
                throw ExceptionProvider.GetException(ExceptionCreator.InvalidEanPart, part, "part");
            }

            int x;
            int checkSum;

            try
            {
                // Positions 0, 2, 4 and so on are weighted 1, and positions 1, 3, 5 and so on are
                // weighted 3. For "123456789012" the sum is 1+6+3+12+5+18+7+24+9+0+1+6 = 92. The
                // sum can never exceed 216, far inside Int32.
                x = Int32.Parse(part.Substring(0, 1)) + Int32.Parse(part.Substring(1, 1)) * 3 +
                                    Int32.Parse(part.Substring(2, 1)) + Int32.Parse(part.Substring(3, 1)) * 3 +
                                    Int32.Parse(part.Substring(4, 1)) + Int32.Parse(part.Substring(5, 1)) * 3 +
                                    Int32.Parse(part.Substring(6, 1)) + Int32.Parse(part.Substring(7, 1)) * 3 +
                                    Int32.Parse(part.Substring(8, 1)) + Int32.Parse(part.Substring(9, 1)) * 3 +
                                    Int32.Parse(part.Substring(10, 1)) + Int32.Parse(part.Substring(11, 1)) * 3;

                // Takes the distance from the sum up to the next multiple of ten, so 92 gives 10 -
                // 2 = 8. The outer % 10 turns a sum that is already a multiple of ten, such as
                // 120, into 0 instead of 10.
                checkSum = (10 - (x % 10)) % 10;
            }
            catch (FormatException)
            {
                // Int32.Parse throws FormatException for a non-digit character. It is rethrown as
                // InvalidEanPart, so callers see one exception kind for any bad part.
                throw ExceptionProvider.GetException(ExceptionCreator.InvalidEanPart, part, "part");
            }

            return checkSum;
        }
        #endregion
        #region overrides
        public override bool Equals(object obj)
        {
            // Ordinal string comparison, so an EanNumber also equals a plain string holding the
            // same 13 characters.
            if (obj is EanNumber) return Value.Equals (((EanNumber) obj).Value);
            if (obj is String) return Value.Equals ((String) obj);
            return false;
        }

        public override int GetHashCode()
        {
            // Uses the same string as Equals, so equal objects always have equal hash codes.
            return Value.GetHashCode();
        }

        public override string ToString()
        {
            return Value;
        }
        #endregion
        #region Operator memebers
        public static bool operator == (EanNumber ean1, EanNumber ean2)
        {
            // The object casts test references against null without calling this operator again.
            // Two nulls are equal.
            if ((object)ean1 == null) return (object)ean2 == null;
            return ean1.Equals(ean2);
        }
        public static bool operator != (EanNumber ean1, EanNumber ean2)
        {
            return (!(ean1 == ean2));
        }
        public static bool operator == (string ean1, EanNumber ean2)
        {
            if ((object)ean2 == null) return ean1 == null;
            // Delegates to Equals, so a string matches when it equals Value. A null object matches
            // only a null string.
            return ean2.Equals(ean1);
        }
        public static bool operator != (String ean1, EanNumber ean2)
        {
            return (!(ean1 == ean2));
        }
        public static bool operator == (EanNumber ean1, String ean2)
        {
            if ((object)ean1 == null) return ean2 == null;
            return ean1.Equals(ean2);
        }
        public static bool operator != (EanNumber ean1, String ean2)
        {
            return (!(ean1 == ean2));
        }
        #endregion
    }
}
