namespace UglyToad.PdfPig.Writer
{
    /// <summary>
    /// How an associated file relates to the document, written as its /AFRelationship.
    /// </summary>
    public enum AssociatedFileRelationship
    {
        /// <summary>
        /// The original source of the content.
        /// </summary>
        Source,

        /// <summary>
        /// The data that the content is built from.
        /// </summary>
        Data,

        /// <summary>
        /// Another representation of the content.
        /// </summary>
        Alternative,

        /// <summary>
        /// A supplement to the content.
        /// </summary>
        Supplement,

        /// <summary>
        /// An encrypted payload document.
        /// </summary>
        EncryptedPayload,

        /// <summary>
        /// The data of a form.
        /// </summary>
        FormData,

        /// <summary>
        /// A schema.
        /// </summary>
        Schema,

        /// <summary>
        /// The relationship is not known or none of the others.
        /// </summary>
        Unspecified
    }
}
