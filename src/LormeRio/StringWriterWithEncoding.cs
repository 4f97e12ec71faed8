/*
 * A StringWriter whose reported Encoding can be chosen. XmlDocument.Save names the writer's
 * encoding in the XML declaration, so the packet builders use it to get utf-8 where a plain
 * StringWriter reports UTF-16. The text itself remains a .NET string.
 */
using System;
using System.Text;
using System.IO;

namespace LormeRio
{
    public class StringWriterWithEncoding : StringWriter 
    {
        private readonly Encoding _encoding;

        public StringWriterWithEncoding() : base() { }
        public StringWriterWithEncoding(IFormatProvider formatProvider) : base(formatProvider) { }
        public StringWriterWithEncoding(StringBuilder sb) : base(sb) { }
        public StringWriterWithEncoding(StringBuilder sb, IFormatProvider formatProvider) : base(sb, formatProvider) { }

        public StringWriterWithEncoding(Encoding encoding)
        {
            this._encoding = encoding;
        }

        public StringWriterWithEncoding(IFormatProvider formatProvider, Encoding encoding) : base(formatProvider)
        {
            this._encoding = encoding;
        }

        public StringWriterWithEncoding(StringBuilder sb, Encoding encoding) : base(sb)
        {
            this._encoding = encoding;
        }

        public StringWriterWithEncoding(StringBuilder sb, IFormatProvider formatProvider, Encoding encoding) : base(sb, formatProvider)
        {
            this._encoding = encoding;
        }


        /// <summary>
        /// Constructors without an encoding leave the field null, so those writers report the base
        /// StringWriter encoding.
        /// </summary>
        public override Encoding Encoding
        {
            get {
                return _encoding == null ? base.Encoding : _encoding;
            }
        }
    }
}
