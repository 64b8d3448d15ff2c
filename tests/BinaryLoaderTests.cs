/*
 * Checks the binary loader against the JSON loader and against itself: embedded binaries must
 * decode to the same data as the embedded JSON, loads are cached by name, and a written element
 * reads back field for field. A nested loader subclass serves an in-memory gzip buffer instead of
 * a resource, so tests can build inputs with Zip and the loader's own writer, including a stale
 * version header that must be refused.
 */
using System;
using System.IO;
using System.IO.Compression;
using Blendgine.Core.Conversion;
using Blendgine.XNA.Example;
using Xunit;

namespace Blendgine.Core.Tests
{
    public class BinaryLoaderTests
    {
        /// <summary>
        /// Returns a stream over Data whatever file name is asked for, so tests choose the content
        /// by setting Data before loading.
        /// </summary>
        private class MemoryBinaryLoader : BinaryLoader
        {
            public byte[] Data;

            public MemoryBinaryLoader() : base(typeof(Program).Assembly) {}

            protected override Stream GetStream(string file)
            {
                return new MemoryStream(Data);
            }
        }

        private static byte[] Zip(Action<BinaryWriter> write)
        {
            var memory = new MemoryStream();
            // Disposing the writer also disposes the gzip stream, which writes its trailer into
            // memory; ToArray is read only afterwards, and a MemoryStream still allows that once
            // closed.
            using (var writer = new BinaryWriter(new GZipStream(memory, CompressionMode.Compress)))
            {
                write(writer);
            }
            return memory.ToArray();
        }

        [Fact]
        public void EmbeddedBinariesMatchTheJson()
        {
            var json = new JsonLoader { Assembly = typeof(Program).Assembly };
            var binary = new BinaryLoader(typeof(Program).Assembly);

            var jsonElement = json.LoadElement(Program.ElementName);
            var element = binary.LoadElement(Program.ElementName);
            // The dumps hold the element, its states and every child's layout and frames.
            Assert.Equal(jsonElement.ToString(), element.ToString());
            // State fields the dumps leave out are compared here, walking the binary element's
            // states and indexing the JSON ones at the same position.
            for (var i = 0; i < element.States.Count; i++)
            {
                ElementState expected = jsonElement.States[i], actual = element.States[i];
                Assert.Equal(expected.MaxFrame, actual.MaxFrame);
                Assert.Equal(expected.GoToState, actual.GoToState);
                Assert.Equal((expected.Loops, expected.LoopStart, expected.LoopEnd, expected.LoopCount),
                    (actual.Loops, actual.LoopStart, actual.LoopEnd, actual.LoopCount));
                Assert.Equal(expected.Events.Keys, actual.Events.Keys);
                // Events are keyed by frame index, so each expected event is looked up in the
                // binary state by its Index rather than by position.
                foreach (var e in expected.Events.Values)
                {
                    Assert.Equal((e.Name, e.Parameter), (actual.Events[e.Index].Name, actual.Events[e.Index].Parameter));
                }
                Assert.Equal(expected.Bounds.Count, actual.Bounds.Count);
                for (var b = 0; b < expected.Bounds.Count; b++)
                {
                    Bounds x = expected.Bounds[b], y = actual.Bounds[b];
                    Assert.Equal((x.Name, x.Type, x.X.Value, x.Y.Value, x.Width.Value, x.Height.Value),
                        (y.Name, y.Type, y.X.Value, y.Y.Value, y.Width.Value, y.Height.Value));
                }
                for (var c = 0; c < expected.Children.Count; c++)
                {
                    BaseObject x = expected.Children[c], y = actual.Children[c];
                    // Exact runtime types must match, so a ChildElement read back as another kind
                    // of child fails here.
                    Assert.IsType(x.GetType(), y);
                    Assert.Equal((x.HorizontalAlignment, x.VerticalAlignment, x.FlipHorizontal, x.Alpha),
                        (y.HorizontalAlignment, y.VerticalAlignment, y.FlipHorizontal, y.Alpha));
                    if (x is ChildElement childElement)
                    {
                        Assert.Equal((childElement.File, childElement.InitialState),
                            (((ChildElement)y).File, ((ChildElement)y).InitialState));
                    }
                }
            }

            var jsonSheet = json.LoadSpriteSheet(Program.SheetName);
            var sheet = binary.LoadSpriteSheet(Program.SheetName);
            Assert.Equal(jsonSheet.Tiles.Keys, sheet.Tiles.Keys);
            // Every tile must also record the sheet it came from, which is the requested sheet
            // name.
            foreach (var tile in sheet.Tiles.Values)
            {
                var expected = jsonSheet.Tiles[tile.File];
                Assert.Equal((expected.X, expected.Y, expected.Width, expected.Height), (tile.X, tile.Y, tile.Width, tile.Height));
                Assert.Equal(Program.SheetName, tile.Sheet);
            }
        }

        [Fact]
        public void CachesByNameAndLowercasesTheLookup()
        {
            var binary = new BinaryLoader(typeof(Program).Assembly);

            // A second load by the same name returns the same instance; an upper-cased name yields
            // an element with the same dump, and ClearCache makes the next load build a new one.
            var element = binary.LoadElement(Program.ElementName);
            Assert.Same(element, binary.LoadElement(Program.ElementName));
            Assert.Equal(element.ToString(), binary.LoadElement(Program.ElementName.ToUpperInvariant()).ToString());
            binary.ClearCache();
            Assert.NotSame(element, binary.LoadElement(Program.ElementName));

            // A name with no embedded resource throws a plain Exception rather than returning
            // null.
            var error = Assert.Throws<Exception>(() => binary.LoadSpriteSheet("missing"));
            Assert.Contains("Missing embedded resource", error.Message);
        }

        [Fact]
        public void TextObjectsRoundTripAndOldVersionsAreRefused()
        {
            // Sets a wide spread of TextObject fields, including enums, bytes, booleans and
            // floats, so the reflection loop below catches any field that the writer or reader
            // drops or misreads.
            var text = new TextObject
            {
                Name = "title", Type = "label", Font = "serif", FontSize = FontSize.Large, TextKey = "Title", Left = 3f, Width = 50f,
                TranslateY = 4f, Red = 10, Green = 20, Blue = 30, Alpha = 40, TextAlignment = TextAlignment.Center,
                TextWrap = true, IsLiteral = true, ScaleForeignLatin = 0.8f
            };
            text.Frames[2] = new Frame { Index = 2, Alpha = 0, FlipVertical = true };
            var state = new ElementState { Name = "idle" };
            state.Children.Add(text);
            var loader = new MemoryBinaryLoader();
            // The loader writes its own input: WriteElement output is zipped into Data and then
            // read back under any name.
            loader.Data = Zip(writer => loader.WriteElement(writer, new Element { File = "menu", States = { state } }));

            // The read element must hold exactly one state with exactly one child, and that child
            // must be a TextObject.
            var loaded = Assert.IsType<TextObject>(Assert.Single(Assert.Single(loader.LoadElement("menu").States).Children));
            foreach (var field in typeof(TextObject).GetFields())
            {
                Assert.Equal(field.GetValue(text), field.GetValue(loaded));
            }
            Assert.Equal(text.Frames[2].ToString(), loaded.Frames[2].ToString());
            Assert.Equal(text.Frames[2].FlipVertical, loaded.Frames[2].FlipVertical);

            // Data now holds only the length-prefixed string "0.0.1" where the version header is
            // read, which the loader must reject as out of date.
            loader.Data = Zip(writer => writer.Write("0.0.1"));
            var error = Assert.Throws<Exception>(() => loader.LoadSpriteSheet("old"));
            Assert.Contains("out of date", error.Message);
            // A refused file is not cached, so asking again is refused again.
            Assert.Throws<Exception>(() => loader.LoadSpriteSheet("old"));
            // Element loads of the same stale data are refused as well, on every attempt.
            Assert.Throws<Exception>(() => loader.LoadElement("old"));
            Assert.Throws<Exception>(() => loader.LoadElement("old"));
        }
    }
}
