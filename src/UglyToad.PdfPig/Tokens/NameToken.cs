using System;

namespace UglyToad.PdfPig.Tokens
{
    /// <summary>
    /// A name object, such as <c>/Type</c>. Two names are equal when their text is.
    /// </summary>
    public sealed class NameToken : IDataToken<string>, IEquatable<NameToken>
    {
        /// <summary>The name /A.</summary>
        public static readonly NameToken A = new NameToken("A");

        /// <summary>The name /AN.</summary>
        public static readonly NameToken AN = new NameToken("AN");

        /// <summary>The name /AF.</summary>
        public static readonly NameToken Af = new NameToken("AF");

        /// <summary>The name /AFRelationship.</summary>
        public static readonly NameToken AfRelationship = new NameToken("AFRelationship");

        /// <summary>The name /AIS.</summary>
        public static readonly NameToken Ais = new NameToken("AIS");

        /// <summary>The name /Annots.</summary>
        public static readonly NameToken Annots = new NameToken("Annots");

        /// <summary>The name /BitsPerComponent.</summary>
        public static readonly NameToken BitsPerComponent = new NameToken("BitsPerComponent");

        /// <summary>The name /BG.</summary>
        public static readonly NameToken Bg = new NameToken("BG");

        /// <summary>The name /C.</summary>
        public static readonly NameToken C = new NameToken("C");

        /// <summary>The name /Catalog.</summary>
        public static readonly NameToken Catalog = new NameToken("Catalog");

        /// <summary>The name /CO.</summary>
        public static readonly NameToken Co = new NameToken("CO");

        /// <summary>The name /ColorSpace.</summary>
        public static readonly NameToken ColorSpace = new NameToken("ColorSpace");

        /// <summary>The name /Colors.</summary>
        public static readonly NameToken Colors = new NameToken("Colors");

        /// <summary>The name /Columns.</summary>
        public static readonly NameToken Columns = new NameToken("Columns");

        /// <summary>The name /CS.</summary>
        public static readonly NameToken Cs = new NameToken("CS");

        /// <summary>The name /D.</summary>
        public static readonly NameToken D = new NameToken("D");

        /// <summary>The name /DecodeParms.</summary>
        public static readonly NameToken DecodeParms = new NameToken("DecodeParms");

        /// <summary>The name /Desc.</summary>
        public static readonly NameToken Desc = new NameToken("Desc");

        /// <summary>The name /DV.</summary>
        public static readonly NameToken Dv = new NameToken("DV");

        /// <summary>The name /EF.</summary>
        public static readonly NameToken Ef = new NameToken("EF");

        /// <summary>The name /EmbeddedFile.</summary>
        public static readonly NameToken EmbeddedFile = new NameToken("EmbeddedFile");

        /// <summary>The name /EmbeddedFiles.</summary>
        public static readonly NameToken EmbeddedFiles = new NameToken("EmbeddedFiles");

        /// <summary>The name /Encrypt.</summary>
        public static readonly NameToken Encrypt = new NameToken("Encrypt");

        /// <summary>The name /F.</summary>
        public static readonly NameToken F = new NameToken("F");

        /// <summary>The name /Filespec.</summary>
        public static readonly NameToken Filespec = new NameToken("Filespec");

        /// <summary>The name /Filter.</summary>
        public static readonly NameToken Filter = new NameToken("Filter");

        /// <summary>The name /First.</summary>
        public static readonly NameToken First = new NameToken("First");

        /// <summary>The name /FlateDecode.</summary>
        public static readonly NameToken FlateDecode = new NameToken("FlateDecode");

        /// <summary>The name /IC.</summary>
        public static readonly NameToken Ic = new NameToken("IC");

        /// <summary>The name /ID.</summary>
        public static readonly NameToken Id = new NameToken("ID");

        /// <summary>The name /Index.</summary>
        public static readonly NameToken Index = new NameToken("Index");

        /// <summary>The name /Info.</summary>
        public static readonly NameToken Info = new NameToken("Info");

        /// <summary>The name /Kids.</summary>
        public static readonly NameToken Kids = new NameToken("Kids");

        /// <summary>The name /Length.</summary>
        public static readonly NameToken Length = new NameToken("Length");

        /// <summary>The name /M.</summary>
        public static readonly NameToken M = new NameToken("M");

        /// <summary>The name /Metadata.</summary>
        public static readonly NameToken Metadata = new NameToken("Metadata");

        /// <summary>The name /N.</summary>
        public static readonly NameToken N = new NameToken("N");

        /// <summary>The name /Names.</summary>
        public static readonly NameToken Names = new NameToken("Names");

        /// <summary>The name /O.</summary>
        public static readonly NameToken O = new NameToken("O");

        /// <summary>The name /OS.</summary>
        public static readonly NameToken Os = new NameToken("OS");

        /// <summary>The name /P.</summary>
        public static readonly NameToken P = new NameToken("P");

        /// <summary>The name /Pages.</summary>
        public static readonly NameToken Pages = new NameToken("Pages");

        /// <summary>The name /Params.</summary>
        public static readonly NameToken Params = new NameToken("Params");

        /// <summary>The name /Predictor.</summary>
        public static readonly NameToken Predictor = new NameToken("Predictor");

        /// <summary>The name /Prev.</summary>
        public static readonly NameToken Prev = new NameToken("Prev");

        /// <summary>The name /PS.</summary>
        public static readonly NameToken Ps = new NameToken("PS");

        /// <summary>The name /Root.</summary>
        public static readonly NameToken Root = new NameToken("Root");

        /// <summary>The name /SA.</summary>
        public static readonly NameToken Sa = new NameToken("SA");

        /// <summary>The name /Size.</summary>
        public static readonly NameToken Size = new NameToken("Size");

        /// <summary>The name /ST.</summary>
        public static readonly NameToken St = new NameToken("ST");

        /// <summary>The name /Style.</summary>
        public static readonly NameToken Style = new NameToken("Style");

        /// <summary>The name /Subtype.</summary>
        public static readonly NameToken Subtype = new NameToken("Subtype");

        /// <summary>The name /TM.</summary>
        public static readonly NameToken Tm = new NameToken("TM");

        /// <summary>The name /Type.</summary>
        public static readonly NameToken Type = new NameToken("Type");

        /// <summary>The name /UF.</summary>
        public static readonly NameToken Uf = new NameToken("UF");

        /// <summary>The name /V.</summary>
        public static readonly NameToken V = new NameToken("V");

        /// <summary>The name /W.</summary>
        public static readonly NameToken W = new NameToken("W");

        /// <summary>The name /XRef.</summary>
        public static readonly NameToken Xref = new NameToken("XRef");

        /// <summary>The name /XRefStm.</summary>
        public static readonly NameToken XrefStm = new NameToken("XRefStm");

        /// <summary>
        /// The name without its leading slash.
        /// </summary>
        public string Data { get; }

        private NameToken(string data)
        {
            Data = data;
        }

        /// <summary>
        /// Create a name from its text, without the leading slash.
        /// </summary>
        public static NameToken Create(string name) => new NameToken(name);

        /// <inheritdoc />
        public bool Equals(NameToken other) => other is not null && other.Data == Data;

        /// <inheritdoc />
        public override bool Equals(object obj) => Equals(obj as NameToken);

        /// <inheritdoc />
        public override int GetHashCode() => Data.GetHashCode();

        /// <inheritdoc />
        public override string ToString() => "/" + Data;
    }
}
