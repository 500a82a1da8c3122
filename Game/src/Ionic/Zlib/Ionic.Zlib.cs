/*
 * Declares the option enums and numeric constants for the Ionic.Zlib compression code: levels,
 * strategies, stream flavors, flush kinds and result codes.
 */
namespace Ionic.Zlib
{
  public enum CompressionLevel
  {
    /// <summary>
    /// Named aliases share numbers: None and Level0 are 0, BestSpeed and Level1 are 1, Default and
    /// Level6 are 6, and BestCompression and Level9 are 9.
    /// </summary>
    None = 0,
    Level0 = 0,
    BestSpeed = 1,
    Level1 = 1,
    Level2 = 2,
    Level3 = 3,
    Level4 = 4,
    Level5 = 5,
    Default = 6,
    Level6 = 6,
    Level7 = 7,
    Level8 = 8,
    BestCompression = 9,
    Level9 = 9,
  }
  public enum CompressionStrategy
  {
    Default = 0,
    Filtered = 1,
    HuffmanOnly = 2,
  }
  internal enum ZlibStreamFlavor
  {
    GZIP = 1952,
    ZLIB = 1950,
    DEFLATE = 1951,
  }
  internal enum DeflateFlavor
  {
    Store,
    Fast,
    Slow,
  }
  /// <summary>
  /// Shares its name with the game's global BlockState, but inside Ionic.Zlib the name resolves to
  /// this internal enum.
  /// </summary>
  internal enum BlockState
  {
    NeedMore,
    BlockDone,
    FinishStarted,
    FinishDone,
  }
  public enum FlushType
  {
    None,
    Partial,
    Sync,
    Full,
    Finish,
  }
  public enum CompressionMode
  {
    Compress,
    Decompress,
  }
  public static class ZlibConstants
  {
    /// <summary>
    /// A 15-bit window is 2^15 = 32768 bytes, the largest the zlib format allows; here the default
    /// equals the maximum.
    /// </summary>
    public const int WindowBitsMax = 15;
    public const int WindowBitsDefault = 15;
    /// <summary>
    /// These follow zlib's result codes: zero or positive means progress, and negative means an
    /// error.
    /// </summary>
    public const int Z_OK = 0;
    public const int Z_STREAM_END = 1;
    public const int Z_NEED_DICT = 2;
    public const int Z_STREAM_ERROR = -2;
    public const int Z_DATA_ERROR = -3;
    public const int Z_BUF_ERROR = -5;
    /// <summary>
    /// Working buffers are 16384 bytes (16 KiB) by default, with 1024 bytes as the floor.
    /// </summary>
    public const int WorkingBufferSizeDefault = 16384;
    public const int WorkingBufferSizeMin = 1024;
  }
}
