using UglyToad.PdfPig.Tokens;

namespace UglyToad.PdfPig.Artwork
{
    /// <summary>
    /// A node in the model tree for a 3D model.
    /// </summary>
    public sealed class Artwork3DNode
    {
        /// <summary>
        /// The name of the node, this corresponds to the name of the view that will be activated when
        /// a particular node is required to be active in the viewer.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// The opacity of the node and all its ancestors. The greatest value
        /// specified in any ancestor shall be used for rendering, regardless
        /// of the opacity level specified for this node itself. The default
        /// value, 1.0, shall indicate complete opacity for rendering.
        /// </summary>
        public double? Opacity { get; }

        /// <summary>
        /// When true the node shall be rendered. When false the node
        /// shall not be rendered.
        /// </summary>
        public bool? Visible { get; }

        /// <summary>
        /// A matrix to be concatenated with the parent transform
        /// </summary>
        public Artwork3DMatrix? Matrix { get; }

        /// <summary>
        /// The rendering mode to use for the 3D artwork.
        /// </summary>
        public Artwork3DRenderMode RenderMode { get; }

        /// <summary>
        /// The 3D activation dictionary or a reference to another <see cref="Artwork3DNode"/>
        /// </summary>
        public IToken Instance { get; }

        /// <summary>
        /// A text description of what the node is
        /// </summary>
        public string Data { get; }

        /// <summary>
        /// Each value is stored as passed. The nullable arguments are kept null when the entry is
        /// missing, and default values such as full opacity are not filled in here. Instance is
        /// kept as a raw token because it may hold a dictionary or a reference.
        /// </summary>
        internal Artwork3DNode(string name, double? opacity, bool? visible, Artwork3DMatrix? matrix, Artwork3DRenderMode renderMode, IToken instance, string data)
        {
            Name = name;
            Opacity = opacity;
            Visible = visible;
            Matrix = matrix;
            RenderMode = renderMode;
            Instance = instance;
            Data = data;
        }

        /// <summary>
        /// Returns the <see cref="Name"/> of this node.
        /// </summary>
        public override string ToString()
        {
            // May return null when the node has no name, so callers that display nodes should
            // expect that.
            return Name;
        }
    }
}
