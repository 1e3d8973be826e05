using System.Collections.Generic;
using UglyToad.PdfPig.Tokens;

namespace UglyToad.PdfPig.Actions;

/// <summary>
/// Navigates to a document part.
/// </summary>
public sealed class GoToDpAction : PdfAction
{
    /// <summary>
    /// The document-part dictionary.
    /// </summary>
    public DictionaryToken DocumentPart { get; }

    /// <param name="documentPart">The resolved <c>/DPart</c> dictionary.</param>
    public GoToDpAction(DictionaryToken documentPart)
        : base(ActionType.GoToDp)
    {
        // Stores the dictionary as given; a null argument is not rejected here.
        DocumentPart = documentPart;
    }
}

/// <summary>
/// Shows or hides named annotations or interactive form fields.
/// </summary>
public sealed class HideAction : PdfAction
{
    /// <summary>
    /// The field names to show or hide.
    /// </summary>
    public IReadOnlyList<string> Fields { get; }

    /// <summary>
    /// True when the fields are hidden, false when they are shown.
    /// </summary>
    public bool Hide { get; }

    /// <param name="fields">The resolved <c>/T</c> field names.</param>
    /// <param name="hide">The resolved <c>/H</c> flag.</param>
    public HideAction(IReadOnlyList<string> fields, bool hide)
        : base(ActionType.Hide)
    {
        // The list reference is kept as passed; the constructor makes no copy.
        Fields = fields;
        Hide = hide;
    }
}

/// <summary>
/// Imports data from a file.
/// </summary>
public sealed class ImportDataAction : PdfAction
{
    /// <summary>
    /// The file to import.
    /// </summary>
    public string FileName { get; }

    /// <param name="fileName">The decoded <c>/F</c> file specification.</param>
    public ImportDataAction(string fileName)
        : base(ActionType.ImportData)
    {
        // The string is stored as given, without checking that it names a file.
        FileName = fileName;
    }
}

/// <summary>
/// An ECMAScript action.
/// </summary>
public sealed class JavaScriptAction : PdfAction
{
    /// <summary>
    /// The resolved script, when present.
    /// </summary>
    public string? JavaScript { get; }

    /// <param name="javaScript">The resolved <c>/JS</c> string or stream contents.</param>
    public JavaScriptAction(string? javaScript)
        : base(ActionType.JavaScript)
    {
        JavaScript = javaScript;
    }
}

/// <summary>
/// Launches an application or opens a file.
/// </summary>
public sealed class LaunchAction : PdfAction
{
    /// <summary>
    /// The application or file presented to the viewer.
    /// </summary>
    public string FileName { get; }

    /// <summary>
    /// The source PDF-1.7 multiple-document open mode.
    /// </summary>
    public OpenMode OpenInNewWindow { get; }

    /// <param name="fileName">The resolved <c>/F</c> file specification.</param>
    /// <param name="openInNewWindow">The resolved <c>/NewWindow</c> flag.</param>
    public LaunchAction(string fileName, OpenMode openInNewWindow)
        : base(ActionType.Launch)
    {
        // The file string is passed to the viewer as given; nothing here checks or opens it.
        FileName = fileName;
        OpenInNewWindow = openInNewWindow;
    }
}

/// <summary>
/// Plays an embedded movie associated with a movie annotation.
/// </summary>
public sealed class MovieAction : PdfAction
{
    /// <summary>
    /// The movie's primary annotation.
    /// </summary>
    public DictionaryToken TargetAnnotation { get; }

    /// <summary>
    /// A fallback title, used when the movie dictionary has no title.
    /// </summary>
    public string? Title { get; }

    /// <summary>
    /// The source PDF-1.7 playback operation.
    /// </summary>
    public MovieOperation Operation { get; }

    /// <param name="targetAnnotation">The resolved <c>/Annotation</c> dictionary.</param>
    /// <param name="title">The resolved <c>/T</c> fallback title.</param>
    /// <param name="operation">The resolved <c>/Operation</c> value.</param>
    public MovieAction(DictionaryToken targetAnnotation, string? title, MovieOperation operation)
        : base(ActionType.Movie)
    {
        // The annotation is required by the signature, while the title is an optional fallback.
        TargetAnnotation = targetAnnotation;
        Title = title;
        Operation = operation;
    }
}

/// <summary>
/// Executes a document-defined viewer operation.
/// </summary>
public sealed class NamedAction : PdfAction
{
    /// <summary>
    /// The resolved <c>/N</c> name.
    /// </summary>
    public string Name { get; }

    /// <param name="name">The name to dispatch.</param>
    public NamedAction(string name)
        : base(ActionType.Named)
    {
        Name = name;
    }
}

/// <summary>
/// Controls playback of a rich-media rendition.
/// </summary>
public sealed class RenditionAction : PdfAction
{
    /// <summary>
    /// The rendition to operate on, when present.
    /// </summary>
    public DictionaryToken? Rendition { get; }

    /// <summary>
    /// The rendering-surface annotation, when required.
    /// </summary>
    public DictionaryToken? TargetAnnotation { get; }

    /// <summary>
    /// The playback operation. This value is <see langword="null"/> for the <c>JavaScript</c> operation.
    /// </summary>
    public RenditionOperation? Operation { get; }

    /// <summary>
    /// The script used when <see cref="Operation"/> is null and the operation is <c>JavaScript</c>.
    /// </summary>
    public string? JavaScript { get; }

    /// <param name="rendition">The resolved <c>/R</c> dictionary.</param>
    /// <param name="targetAnnotation">The resolved <c>/AN</c> dictionary.</param>
    /// <param name="operation">The resolved <c>/OP</c> value.</param>
    /// <param name="javaScript">The resolved <c>/JS</c> value.</param>
    public RenditionAction(
        DictionaryToken? rendition,
        DictionaryToken? targetAnnotation,
        RenditionOperation? operation,
        string? javaScript)
        : base(ActionType.Rendition)
    {
        // Every argument may be null. Callers use Operation null together with javaScript for the
        // JavaScript operation.
        Rendition = rendition;
        TargetAnnotation = targetAnnotation;
        Operation = operation;
        JavaScript = javaScript;
    }
}

/// <summary>
/// Resets selected interactive form fields to their default values.
/// </summary>
public sealed class ResetFormAction : PdfAction
{
    /// <summary>
    /// Fully qualified field names.
    /// Empty when <c>/Fields</c> was absent, which means every field is reset.
    /// </summary>
    public IReadOnlyList<string> Fields { get; }

    /// <summary>
    /// Resolved PDF <c>/Flags</c> bit field. Bit 1 indicates <see cref="Fields"/> is an exclusion list.
    /// </summary>
    public int Flags { get; }

    /// <param name="fields">The resolved <c>/Fields</c> names.</param>
    /// <param name="flags">The resolved <c>/Flags</c> integer.</param>
    public ResetFormAction(IReadOnlyList<string> fields, int flags)
        : base(ActionType.ResetForm)
    {
        // An empty fields list means every field is reset. The flags are stored raw, so bit 1 must
        // be tested by the consumer.
        Fields = fields;
        Flags = flags;
    }
}
