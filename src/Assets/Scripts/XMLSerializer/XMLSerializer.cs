/*
 * Generic helpers that turn an object into an XML string and back with XmlSerializer, passing
 * through UTF-8 bytes in a MemoryStream.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using XMLSerializer;

namespace XMLSerializer {
    public static class XMLTool {
        public static string SerializeToXML<T>( T toBeSerialize, bool indentResult = true ) {
            MemoryStream stream = new MemoryStream();

            // create an XmlSerializer based on T
            XmlSerializer x = new XmlSerializer( typeof( T ) );
            // UTF8Encoding(false) writes no byte order mark, so the returned string does not begin
            // with one.
            XmlTextWriter xtw = new XmlTextWriter( stream, new UTF8Encoding( false ) );
            // Indentation takes effect only with Indented formatting; with None the output stays
            // on one line.
            xtw.Indentation = 4;

            if( indentResult ) {
                xtw.Formatting = System.Xml.Formatting.Indented;
            } else {
                xtw.Formatting = System.Xml.Formatting.None;    
            }

            x.Serialize( xtw, toBeSerialize );

            // return the XML string;
            return UTF8ByteArrayToString( stream.ToArray() );
        }

        /// <summary>
        /// The string is encoded back to UTF-8 bytes so XmlSerializer can read it from a stream.
        /// Malformed XML or a mismatched root throws here.
        /// </summary>
        public static T DeserializeXML<T>( string pXmlizedString ) {
            XmlSerializer xs = new XmlSerializer( typeof( T ) );
            MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(pXmlizedString));

			return (T) xs.Deserialize( memoryStream );
        }

        private static string UTF8ByteArrayToString( byte[] characters ) {
            UTF8Encoding encoding = new UTF8Encoding();
            return encoding.GetString( characters );
        }

        private static byte[] StringToUTF8ByteArray( string pXmlString ) {
            UTF8Encoding encoding = new UTF8Encoding();
            return encoding.GetBytes( pXmlString );
        }
    }
}
