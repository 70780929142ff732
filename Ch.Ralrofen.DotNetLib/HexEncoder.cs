using System;
using System.Text;

namespace Ch.Ralrofen.DotNetLib
{
   
    /// <summary>
    /// Encodes text hex escaped. You need to give all characters, even spaces.
    /// The encoding will look like %C7%85, more info on
    /// http://msdn2.microsoft.com/en-us/library/system.uri.aspx
    /// </summary>
    public class HexEncoder
    {
        /// <summary>
        /// Encodes a text. Characters that don't need encoding are not encoded.
        /// </summary>
        /// <param name="text">some text, can be null</param>
        /// <returns>the hex escaped encoded text, if text was null it returns null</returns>
        public string Encode(string text)
        {
            if (text==null)
            {
                return null;   
            }

            StringBuilder builder=new StringBuilder();
            foreach (char c in text)
            {
                builder.Append(Encode(c));
            }
            return builder.ToString();
        }

        /// <summary>
        /// encodes one character
        /// </summary>
        /// <param name="character">some character</param>
        /// <returns>hexencoded text</returns>
        public string Encode(char character)
        {
            // Only ASCII letters and digits pass through unchanged. Everything else, including
            // spaces and punctuation, is escaped.
            if ((character>='0' && character<='9') || (character>='A' && character<='Z') || (character>='a' && character<='z'))
            {
                return character.ToString();    
            }
        
            // HexEscape handles only characters up to 255, so a character above that range throws
            // here rather than being encoded.
            return Uri.HexEscape(character);
        }

        /// <summary>
        /// decodes a hex escaped text to the original text
        /// </summary>
        /// <param name="text">some hexencoded escaped encoded text, for example '%43%49'</param>
        /// <returns>the decoded text</returns>
        public string Decode(string text)
        {
            // HexUnescape advances i itself, by three for a %XX sequence and by one for any other
            // character, so plain text mixed with escapes decodes. A null text throws at Length.
            int i=0;
            StringBuilder builder=new StringBuilder();
            
            while (i<text.Length)
            {
                builder.Append(Uri.HexUnescape(text, ref i));   
            }
            return builder.ToString();
        }
    }
}
