/*
 * Writes and reads nullable bool, byte, short and float values with BinaryWriter and BinaryReader
 * by putting a boolean presence flag before the value. A null is stored as the single flag false,
 * and a present value as true followed by the value in the writer's normal encoding. Each Read
 * method must be called at the stream position where its matching Write began, and with the same
 * type, or the bytes after it are misread.
 */
using System.IO;

namespace Blendgine.Core.Conversion
{
    public static class BinaryExtensions
    {
        /// <summary>
        /// The flag comes first so the reader can tell, from one byte, whether a value follows.
        /// </summary>
        public static void Write(this BinaryWriter writer, bool? value)
        {
            if (value != null)
            {
                writer.Write(true);
                writer.Write(value.Value);
            }
            else
            {
                writer.Write(false);
            }
        }

        public static bool? ReadNullableBoolean(this BinaryReader reader)
        {
            var value = reader.ReadBoolean();

            // Example: bytes 01 01 read as true, while a lone 00 reads as null and uses only one
            // byte, so the next read starts right after it.
            return value == false
                       ? (bool?) null
                       : reader.ReadBoolean();
        }

        public static void Write(this BinaryWriter writer, byte? value)
        {
            if (value != null)
            {
                writer.Write(true);
                writer.Write(value.Value);
            }
            else
            {
                writer.Write(false);
            }
        }

        public static byte? ReadNullableByte(this BinaryReader reader)
        {
            var value = reader.ReadBoolean();

            return value == false
                       ? (byte?) null
                       : reader.ReadByte();
        }

        public static void Write(this BinaryWriter writer, short? value)
        {
            if (value != null)
            {
                writer.Write(true);
                writer.Write(value.Value);
            }
            else
            {
                writer.Write(false);
            }
        }

        public static short? ReadNullableInt16(this BinaryReader reader)
        {
            var value = reader.ReadBoolean();

            return value == false
                       ? (short?) null
                       : reader.ReadInt16();
        }

        public static void Write(this BinaryWriter writer, float? value)
        {
            if(value != null)
            {
                writer.Write(true);
                writer.Write(value.Value);
            }
            else
            {
                writer.Write(false);
            }
        }

        public static float? ReadNullableSingle(this BinaryReader reader)
        {
            var value = reader.ReadBoolean();

            return value == false
                       ? (float?)null
                       : reader.ReadSingle();
        }     
    }
}
