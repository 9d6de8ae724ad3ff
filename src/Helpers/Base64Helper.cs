namespace Game.Helpers
{
    using System;

    /// <summary>
    /// Thin wrappers over the framework Base64 conversion.
    /// </summary>
    public class Base64Helper
    {

        /// <summary>
        /// Base64 Encoding.
        /// </summary>
        /// <param name="data">The binary data to encode.</param>
        /// <returns>A Base64-encoded <see cref="string" />.</returns>
        public static string Base64Encode(byte[] data)
        {
            return Convert.ToBase64String(data);
        }

        /// <summary>
        /// Base64 Decoding.
        /// </summary>
        /// <param name="base64EncodedData">The base64 encoded <see cref="string" /> to decode.</param>
        /// <returns>A decoded <see cref="string" />.</returns>
        public static byte[] Base64Decode(string base64EncodedData)
        {
            // FromBase64String throws FormatException on input that is not valid Base64.
            return Convert.FromBase64String(base64EncodedData);
        }
    }
}
