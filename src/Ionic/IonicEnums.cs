/*
 * Groups small enums and delegates under three namespaces. They cover comparisons and time stamps,
 * zip entry options, sources and callbacks, and zlib compression settings. None of them holds
 * logic: values either follow declared order or are set explicitly where the number matters.
 */
using System.ComponentModel;
using System.IO;

namespace Ionic
{
    internal enum ComparisonOperator
    {
        /// <summary>
        /// Each Description attribute holds the operator's symbol text; getting it back requires
        /// reading DescriptionAttribute through reflection.
        /// </summary>
        [Description(">")]
        GreaterThan,
        [Description(">=")]
        GreaterThanOrEqualTo,
        [Description("<")]
        LesserThan,
        [Description("<=")]
        LesserThanOrEqualTo,
        [Description("=")]
        EqualTo,
        [Description("!=")]
        NotEqualTo
    }

    internal enum LogicalConjunction
    {
        NONE,
        AND,
        OR,
        XOR
    }

    internal enum WhichTime
    {
        atime,
        mtime,
        ctime
    }
}

namespace Ionic.Zip
{
    internal enum AddOrUpdateAction
    {
        AddOnly,
        AddOrUpdate
    }

    /// <summary>
    /// OpenDelegate and CloseDelegate share the entry-name parameter: the first supplies a Stream
    /// for an entry and the second receives one.
    /// </summary>
    public delegate void CloseDelegate(string entryName, Stream stream);

    public enum CompressionMethod
    {
        /// <summary>
        /// 0 and 8 match the ZIP format's stored and deflated method codes.
        /// </summary>
        None = 0,
        Deflate = 8
    }

    internal enum CryptoMode
    {
        Encrypt,
        Decrypt
    }

    public enum EncryptionAlgorithm
    {
        None = 0,
        PkzipWeak = 1,
        Unsupported = 4
    }

    public enum ExtractExistingFileAction
    {
        Throw,
        OverwriteSilently,
        DoNotOverwrite,
        InvokeExtractProgressEvent
    }

    public delegate Stream OpenDelegate(string entryName);

    public enum SelfExtractorFlavor
    {
        ConsoleApplication,
        WinFormsApplication
    }

    /// <summary>
    /// Chooses a compression level per file, given its local path and its name inside the archive.
    /// </summary>
    public delegate Ionic.Zlib.CompressionLevel SetCompressionCallback(string localFileName, string fileNameInArchive);

    public delegate void WriteDelegate(string entryName, Stream stream);

    public enum Zip64Option
    {
        /// <summary>
        /// Default and Never share 0, so they compare equal, and ToString on 0 may return either
        /// name.
        /// </summary>
        Default = 0,
        Never = 0,
        AsNecessary = 1,
        Always = 2
    }

    public enum ZipEntrySource
    {
        None,
        FileSystem,
        Stream,
        ZipFile,
        WriteDelegate,
        JitStream,
        ZipOutputStream
    }

    /// <summary>
    /// Powers of two let formats combine; for example, DOS | Unix is 5, and None, 0, is the empty
    /// set.
    /// </summary>
    [System.Flags]
    public enum ZipEntryTimestamp
    {
        None = 0,
        DOS = 1,
        Windows = 2,
        Unix = 4,
        InfoZip1 = 8
    }

    public enum ZipErrorAction
    {
        Throw,
        Skip,
        Retry,
        InvokeErrorEvent
    }

    /// <summary>
    /// Same layout as Zip64Option: Default and Never are both 0.
    /// </summary>
    public enum ZipOption
    {
        Default = 0,
        Never = 0,
        AsNecessary = 1,
        Always = 2
    }
}

namespace Ionic.Zlib
{
    internal enum BlockState
    {
        NeedMore,
        BlockDone,
        FinishStarted,
        FinishDone
    }

    public enum CompressionMode
    {
        Compress,
        Decompress
    }

    public enum CompressionStrategy
    {
        Default,
        Filtered,
        HuffmanOnly
    }

    internal enum DeflateFlavor
    {
        Store,
        Fast,
        Slow
    }

    public enum FlushType
    {
        None,
        Partial,
        Sync,
        Full,
        Finish
    }

    internal enum ZlibStreamFlavor
    {
        /// <summary>
        /// No member is 0, so default(ZlibStreamFlavor) names none of these three.
        /// </summary>
        ZLIB = 1950,
        DEFLATE = 1951,
        GZIP = 1952
    }
}
