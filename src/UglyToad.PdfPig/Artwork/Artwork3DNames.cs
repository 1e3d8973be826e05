/*
 * Holds one shared, read-only NameToken for each PDF name used by the 3D artwork and rich media
 * code, so callers look up and compare dictionary entries against these fields instead of building
 * the same name at each use. Every field is static readonly, so all of them are created once, when
 * the class is first used, and are never reassigned afterwards.
 */
using UglyToad.PdfPig.Tokens;

namespace UglyToad.PdfPig.Artwork
{
    /// <summary>
    /// Static and internal, so it has no instances and its tokens can be reached only from inside
    /// this assembly.
    /// </summary>
    internal static class Artwork3DNames
    {
        /// <summary>
        /// Each token's text, such as "3DD", is the exact name that gets matched. The field names
        /// only mirror that text, so editing a string changes which entry is found while every
        /// caller still uses the same field.
        /// </summary>
        public static readonly NameToken ThreeDD = NameToken.Create("3DD");
        public static readonly NameToken ThreeDV = NameToken.Create("3DV");
        public static readonly NameToken ThreeDA = NameToken.Create("3DA");
        public static readonly NameToken ThreeDI = NameToken.Create("3DI");
        public static readonly NameToken ThreeDB = NameToken.Create("3DB");
        public static readonly NameToken ThreeDU = NameToken.Create("3DU");
        public static readonly NameToken VA = NameToken.Create("VA");
        /// <summary>
        /// In this first block, only OnInstantiate, Window and Transparent are full words; the
        /// other short names are kept exactly as written.
        /// </summary>
        public static readonly NameToken OnInstantiate = NameToken.Create("OnInstantiate");
        public static readonly NameToken PC = NameToken.Create("PC");
        public static readonly NameToken DIS = NameToken.Create("DIS");
        public static readonly NameToken TB = NameToken.Create("TB");
        public static readonly NameToken NP = NameToken.Create("NP");
        public static readonly NameToken Window = NameToken.Create("Window");
        public static readonly NameToken Transparent = NameToken.Create("Transparent");
        public static readonly NameToken XN = NameToken.Create("XN");
        public static readonly NameToken IN = NameToken.Create("IN");
        public static readonly NameToken MS = NameToken.Create("MS");
        public static readonly NameToken C2W = NameToken.Create("C2W");
        public static readonly NameToken U3DPath = NameToken.Create("U3DPath");
        public static readonly NameToken RM = NameToken.Create("RM");
        public static readonly NameToken LS = NameToken.Create("LS");
        public static readonly NameToken NA = NameToken.Create("NA");
        public static readonly NameToken NR = NameToken.Create("NR");
        public static readonly NameToken MA = NameToken.Create("MA");
        public static readonly NameToken FOV = NameToken.Create("FOV");
        public static readonly NameToken OB = NameToken.Create("OB");
        public static readonly NameToken EA = NameToken.Create("EA");
        public static readonly NameToken AC = NameToken.Create("AC");
        public static readonly NameToken FC = NameToken.Create("FC");
        public static readonly NameToken CV = NameToken.Create("CV");
        public static readonly NameToken PO = NameToken.Create("PO");
        public static readonly NameToken IV = NameToken.Create("IV");
        public static readonly NameToken SC = NameToken.Create("SC");

        /// <summary>
        /// From here on, each token's text is a full word, and the field name repeats it letter for
        /// letter.
        /// </summary>
        public static readonly NameToken Instance = NameToken.Create("Instance");
        public static readonly NameToken Data = NameToken.Create("Data");
        public static readonly NameToken RichMediaContent = NameToken.Create("RichMediaContent");
        public static readonly NameToken RichMediaSettings = NameToken.Create("RichMediaSettings");
        public static readonly NameToken Configurations = NameToken.Create("Configurations");
        public static readonly NameToken Instances = NameToken.Create("Instances");
        public static readonly NameToken Asset = NameToken.Create("Asset");
        public static readonly NameToken Views = NameToken.Create("Views");
        public static readonly NameToken Activation = NameToken.Create("Activation");
        public static readonly NameToken Deactivation = NameToken.Create("Deactivation");
        public static readonly NameToken Condition = NameToken.Create("Condition");
        public static readonly NameToken Presentation = NameToken.Create("Presentation");
        public static readonly NameToken Toolbar = NameToken.Create("Toolbar");
        public static readonly NameToken NavigationPane = NameToken.Create("NavigationPane");
        public static readonly NameToken View = NameToken.Create("View");

        /// <summary>
        /// These three field names carry a RichMedia prefix that the token text lacks:
        /// RichMediaAnimation matches "Animation", RichMediaPlayCount matches "PlayCount" and
        /// RichMediaSpeed matches "Speed". Searching the strings for the field names will not find
        /// them.
        /// </summary>
        public static readonly NameToken RichMediaAnimation = NameToken.Create("Animation");
        public static readonly NameToken RichMediaPlayCount = NameToken.Create("PlayCount");
        public static readonly NameToken RichMediaSpeed = NameToken.Create("Speed");
    }
}
