/*
 * Converts between raw byte arrays and integers or hex text, and defines two DataParam variants.
 * Integers are read and written lowest-order byte first, either as packed BCD with two decimal
 * digits per byte or as plain binary. EnumerableDataParam maps numeric codes to display strings in
 * both directions, and ByteGroupDataParam holds sub-parameters by integer key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GARDERA.DRALAVIA.SupportPackage.Interface;
using GARDERA.DRALAVIA.EasyConfig;

namespace GARDERA.DRALAVIA.DLT645Config
{
  /// <summary>
  /// Helper class for conversion
  /// </summary>
  public class ConvertHelper
  {
    /// <summary>
    /// The bytes are reversed so the highest-order byte is handled first; for BCD {0x34, 0x12} the
    /// walk gives 12, then 12 * 100 + 34 = 1234.
    /// </summary>
    public static long ParseIntVal(byte[] rawBytes, bool isBcd = true)
    {
      if (isBcd)
      {
        long result = 0;

        var rBytes = rawBytes.Reverse();
        foreach (var rb in rBytes)
        {
          result *= 100;
          result += (rb >> 4) * 10;
          result += (rb & 0xF);
        }
        return result;
      }
      else
      {
        // Non-BCD input is zero-padded to eight bytes before conversion; more than eight input
        // bytes makes Array.Copy throw.
        byte[] buf = new byte[8];
        Array.Copy(rawBytes, 0, buf, 0, rawBytes.Length);
        return BitConverter.ToInt64(buf, 0);
      }
    }

    /// <summary>
    /// Is the inverse of ParseIntVal and writes the lowest-order byte first; digits beyond length
    /// are dropped, so 123456 with length 2 gives {0x56, 0x34}.
    /// </summary>
    public static byte[] GenerateIntArray(long val, int length, bool isBcd)
    {
      byte[] rawBytes = new byte[length];
      if (isBcd)
      {
        for (int i = 0; i < length; i++)
        {
          rawBytes[i] = (byte)(val % 100);
          // Packs the two decimal digits of the remainder into one byte, so 45 becomes 0x45; the
          // hundreds term is always zero because the remainder is below 100.
          rawBytes[i] = (byte)(((rawBytes[i] / 100) << 8) + ((rawBytes[i] / 10) << 4) + rawBytes[i] % 10);
          val /= 100;
        }
      }
      else
      {
        for (int i = 0; i < length; i++)
        {
          rawBytes[i] = (byte)val;
          val >>= 8;
        }
      }
      return rawBytes;
    }

    public static byte[] HexToBytes(string hex)
    {
      if (hex == null)
      {
        throw new ArgumentNullException("invalid hex argument");
      }

      if (hex.Length % 2 != 0)
      {
        throw new FormatException("Hex string must have even number of characters.");
      }

      var bytes = new byte[hex.Length / 2];

      for (int i = 0; i < bytes.Length; i++)
      {
        // Convert.ToByte throws FormatException on a pair that is not hex.
        bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
      }

      return bytes;
    }

    public static string ParseByte2HexStr(byte[] buf)
    {
      if (buf == null)
        return null;

      var sb = new StringBuilder();

      for (var i = 0; i < buf.Length; i++)
      {
        sb.Append(string.Format("{0:X2}", Convert.ToInt32(buf[i])));
      }

      return sb.ToString();
    }
  }

  public class EnumerableDataParam : DataParam
  {
    public Dictionary<long, string> Candidates { get; set; }

    public EnumerableDataParam(int indentifier, int length, AccessAuthority authority, bool needBcd = true)
      : base(indentifier, length, authority, needBcd)
    {
      this.Candidates = new Dictionary<long, string>();
    }

    public override void SetSimpleValue(long val)
    {
      // A value that is not listed in Candidates throws KeyNotFoundException.
      this.DispValue = this.Candidates[val];
    }

    public override long GetSimpleValue()
    {
      // Looks up the code by its display text and throws unless exactly one candidate has that
      // text.
      return Candidates.Single(o => o.Value == this.DispValue).Key;
    }
  }

  public class ByteGroupDataParam : DataParam
  {
    public Dictionary<int, DataParam> SubParams { get; set; }

    public ByteGroupDataParam(int indentifier, int length, AccessAuthority authority, bool needBcd = true)
      : base(indentifier, length, authority, needBcd)
    {
      this.SubParams = new Dictionary<int, DataParam>();
    }
  }
}
