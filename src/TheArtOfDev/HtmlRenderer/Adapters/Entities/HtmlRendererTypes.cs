/*
 * Declares drawing enums, DOM unit and border enums, and callback delegates under four HTML
 * renderer namespaces.
 */
using System;

namespace TheArtOfDev.HtmlRenderer.Adapters.Entities
{
    public enum RDashStyle
    {
        Solid,
        Dash,
        Dot,
        DashDot,
        DashDotDot,
        Custom
    }

    /// <summary>
    /// Powers of two combine; for example, Bold | Italic is 3, and Regular, 0, means no style bits.
    /// </summary>
    [Flags]
    public enum RFontStyle
    {
        Regular = 0,
        Bold = 1,
        Italic = 2,
        Underline = 4,
        Strikeout = 8
    }
}

namespace TheArtOfDev.HtmlRenderer.Core.Dom
{
    /// <summary>
    /// Values 0 to 3 run top, right, bottom, left, the order of CSS box shorthand.
    /// </summary>
    internal enum Border
    {
        Top,
        Right,
        Bottom,
        Left
    }

    /// <summary>
    /// None is 0, so an unset unit reads as None.
    /// </summary>
    internal enum CssUnit
    {
        None,
        Ems,
        Pixels,
        Ex,
        Inches,
        Centimeters,
        Milimeters,
        Points,
        Picas
    }
}

namespace TheArtOfDev.HtmlRenderer.Core.Entities
{
    public enum HtmlGenerationStyle
    {
        None,
        Inline,
        InHeader
    }

    public delegate void HtmlImageLoadCallback(string path, object image, TheArtOfDev.HtmlRenderer.Adapters.Entities.RRect imageRectangle);
}

namespace TheArtOfDev.HtmlRenderer.Core.Handlers
{
    public delegate void DownloadFileAsyncCallback(Uri imageUri, string filePath, Exception error, bool canceled);
}

namespace TheArtOfDev.HtmlRenderer.Core.Utils
{
    /// <summary>
    /// Three overloads by arity; each parameter is contravariant, so a handler taking object fits
    /// where a string argument is passed.
    /// </summary>
    internal delegate void ActionInt<in T>(T obj);

    internal delegate void ActionInt<in T1, in T2>(T1 arg1, T2 arg2);

    internal delegate void ActionInt<in T1, in T2, in T3>(T1 arg1, T2 arg2, T3 arg3);
}
