/*
 * Exposes a string that is stored as GZip-compressed UTF-8 bytes in another valuable; every get
 * decompresses and every set compresses, with nothing cached between calls.
 */
namespace Foundation.Common.Data
{
   using System;
   using System.IO.Compression;
   using System.Text;

   using Common.IO;

   public sealed class CompressedString : Valuable<string>
   {
      #region Fields

      private readonly IValuable<byte[]> _storage;

      #endregion

      public CompressedString(IValuable<byte[]> storage)
      {
         _storage = Annotations.Check.NotNull(storage, nameof(storage));
      }

      #region Public Properties

      public override string Value
      {
         get => Decompress(_storage.Value);
         set => _storage.Value = Compress(value);
      }

      #endregion

      #region Functions

      private static byte[] Compress(string str)
      {
         using (var memoryOutput = MemoryStreamManager.GetStream())
         {
            // leaveOpen is true so the memory stream survives the GZipStream's disposal, which
            // must happen before ToArray to flush the final compressed block.
            using (var gzip = new GZipStream(memoryOutput, CompressionLevel.Optimal, true))
            {
               // A null string makes GetBytes throw before anything is stored.
               var data = Encoding.UTF8.GetBytes(str);
               gzip.Write(data, 0, data.Length);
            }

            return memoryOutput.ToArray();
         }
      }

      private static string Decompress(byte[] data)
      {
         using (var memoryInput = MemoryStreamManager.GetStream(data))
         {
            using (var gzip = new GZipStream(memoryInput, CompressionMode.Decompress, true))
            {
               using (var memoryOutput = MemoryStreamManager.GetStream(data.Length * 2))
               {
                  gzip.CopyTo(memoryOutput);

                  // GetBuffer may be longer than the written data, so only Length bytes are
                  // decoded.
                  return Encoding.UTF8.GetString(memoryOutput.GetBuffer(), 0, (int)memoryOutput.Length);
               }
            }
         }
      }
      #endregion
   }
}
