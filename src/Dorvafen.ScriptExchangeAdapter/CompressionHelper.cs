namespace Dorvafen.ScriptExchangeAdapter
{
    using System;
    using System.IO;
    using System.IO.Compression;

    /// <summary>
    /// This class implements the logic to compress and decompress a message
    /// for E-Etch transmission.
    /// </summary>
    internal static class CompressionHelper
    {
        /// <summary>
        /// Compresses an input byte array
        /// </summary>
        /// <param name="unCompressed">The byte array to compress.</param>
        /// <returns>Returns the compressed byte array.</returns>
        internal static byte[] Compress(byte[] unCompressed)
        {
            //Create the stream object we'll manipulate
            MemoryStream unCompressedInMemoryStream = new MemoryStream();

            //Create the object that will compress the byte array we pass it
            GZipStream zip = new GZipStream(unCompressedInMemoryStream, CompressionMode.Compress, true);

            //Add our info to the compressed stream
            //and close it
            zip.Write(unCompressed, 0, unCompressed.Length);
            // The GZip stream was opened with leaveOpen true, so closing it writes the GZip footer
            // without closing the memory stream. It must be closed before ToArray, or the output
            // is truncated.
            zip.Close();

            //Get the compressed stream as a byte array
            byte[] compressed = unCompressedInMemoryStream.ToArray();

            //Close the stream
            unCompressedInMemoryStream.Close();

            return compressed;
        }

        /// <summary>
        /// Decompresses an input byte array with GZip
        /// </summary>
        /// <param name="compressed">The incoming byte array to decompress</param>
        /// <returns>The decompressed byte array</returns>
        internal static byte[] Decompress(byte[] compressed)
        {
            //Create a Memory stream over the compressed data
            MemoryStream compressInMemoryStream = new MemoryStream(compressed);

            //Create the GZip object to manipulate the decompressed byte array we pass it
            GZipStream zip = new GZipStream(compressInMemoryStream, CompressionMode.Decompress, true);

            //Temporary integers to store pre-copied data
            int returnedCount = 0;
            int totalCount = 0;
            // The buffer starts at 100 bytes and doubles whenever less than one chunk of free
            // space remains. For example, after 100 bytes it grows to 200, and after 200 it grows
            // to 400.
            int chunkSize = 100;
            // The do-while reads once before testing. Read can return fewer bytes than asked
            // before the end, so only a return of 0 ends the loop.
            int amountAvailable = 0;

            //Throw an exception if zip object is null
            if (zip == null) { throw new ArgumentNullException("zip"); }

            //Buffer to hold the decompressed data
            byte[] decompressedByteArray = new byte[chunkSize];

            //Loop through our gzipstream with the default read position set to start
            //decompressing data while there is data to decompress
            do
            {
                //Check the decompressed byte array is large enough before
                //trying to decompress next piece of data
                if (decompressedByteArray.Length < totalCount + chunkSize)
                {
                    //Copy our decompress byte array into a double sized version
                    byte[] enlargedByteArray = new byte[(decompressedByteArray.Length * 2)];
                    Array.Copy(decompressedByteArray, enlargedByteArray, decompressedByteArray.Length);

                    //Set decompress byte array equal to enlarged version
                    decompressedByteArray = enlargedByteArray;

                    //Set the enlarged byte array to null since we don't need it anymore
                    enlargedByteArray = null;
                }

                //Read next bytes in gzip stream passing in our byte array to hold the data
                //Read at most the amount specified by the chunk size at a time
                amountAvailable = zip.Read(decompressedByteArray, returnedCount, chunkSize);

                //Increment position and total counts to determine what is returned
                returnedCount += amountAvailable;
                // Both counters always hold the same value: the number of decompressed bytes
                // written so far.
                totalCount += amountAvailable;
            }
            while (amountAvailable > 0);

            //Close the streams
            zip.Close();
            compressInMemoryStream.Close();

            //Create byte array to return and copy data from our decompress byte array to this one
            byte[] decompressed = new byte[totalCount];
            // Trims the doubled buffer to the exact decompressed length. Empty decompressed data
            // gives an empty array.
            Array.Copy(decompressedByteArray, decompressed, totalCount);

            //Set decompress byte array to null to release resources
            //since we don't need it anymore
            decompressedByteArray = null;

            //return the decompressed byte array
            return decompressed;
        }
    }
}
