/*
 * Either converts the JSON sprite sheet and element named by the two constants into
 * gzip-compressed binary files, or prints what the JSON loader, the binary loader and the language
 * service return for them. Main picks the mode from its arguments, and Write owns the stream chain
 * that each binary file passes through.
 */
using System;
using System.IO;
using System.IO.Compression;
using Blendgine.Core;
using Blendgine.Core.Conversion;

namespace Blendgine.XNA.Example
{
    /// <summary>
    /// The game's part: its assembly embeds the JSON, binary and string resources that the
    /// library reads, and this program loads and prints them.
    /// </summary>
    public static class Program
    {
        public const string SheetName = "sheet";
        public const string ElementName = "hero";

        public static void Main(string[] args)
        {
            var json = new JsonLoader();
            var binary = new BinaryLoader();
            // Only the exact form "convert <directory>" converts; any other arguments fall through
            // to printing.
            if (args.Length == 2 && args[0] == "convert")
            {
                var sheet = json.LoadSpriteSheet(SheetName);
                var element = json.LoadElement(ElementName);
                // Each output is named after its resource with a .bin extension, such as
                // sheet.bin.
                Write(Path.Combine(args[1], SheetName + ".bin"), writer => binary.WriteSpriteSheet(writer, sheet));
                Write(Path.Combine(args[1], ElementName + ".bin"), writer => binary.WriteElement(writer, element));
                return;
            }

            Console.WriteLine(json.LoadSpriteSheet(SheetName));
            Console.WriteLine(json.LoadElement(ElementName));
            Console.WriteLine(binary.LoadSpriteSheet(SheetName));
            Console.WriteLine(binary.LoadElement(ElementName));

            var language = new LanguageService();
            Console.WriteLine("Culture: " + language.Culture);
            foreach (var key in new[] { "Title", "Start", "Quit" })
            {
                Console.WriteLine(key + ": " + language.GetString(key));
            }
        }

        private static void Write(string path, Action<BinaryWriter> write)
        {
            // Disposal runs from the innermost using outward, so the writer flushes into the gzip
            // stream, which writes its trailer before the file closes; the message is printed only
            // once the file is complete.
            using (var file = File.Create(path))
            using (var zip = new GZipStream(file, CompressionMode.Compress))
            using (var writer = new BinaryWriter(zip))
            {
                write(writer);
            }
            Console.WriteLine("Wrote " + path);
        }
    }
}
