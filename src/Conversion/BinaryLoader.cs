/*
 * Turns Element and SpriteSheet objects into a flat binary layout and reads that layout back from
 * gzip-compressed resources embedded in an assembly. Each public Write method first emits the
 * Version string and then the fields in a fixed order. The matching private Load method checks
 * that string and then reads the same fields in the same order, so writer and reader must change
 * together. Elements are read through nested states, children, events, bounds and frames, and each
 * collection is written with a leading Int16 count. LoadElement and LoadSpriteSheet share one
 * per-instance cache each, keyed by the file argument, and GetStream turns that argument into a
 * manifest resource name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text;

namespace Blendgine.Core.Conversion {
    /// <summary>
    /// Holds the assembly and name prefix used to find resources, plus two caches that every load
    /// through this instance shares.
    /// </summary>
    public class BinaryLoader {
        /// <summary>
        /// Source of the embedded resources opened by GetStream; fixed at construction.
        /// </summary>
        public readonly Assembly Assembly;

        /// <summary>
        /// Prefix for every resource name built in GetStream, computed once in the constructor from
        /// the assembly.
        /// </summary>
        public readonly string Namespace;

        /// <summary>
        /// Uses the process's entry assembly, so resources are looked up in the executable's
        /// assembly rather than in this library's.
        /// </summary>
        public BinaryLoader()
            : this(Assembly.GetEntryAssembly()) {}

        /// <summary>
        /// Uses the assembly that defines the runtime type of game, so a game type declared in
        /// another assembly points the loader at that assembly's resources.
        /// </summary>
        public BinaryLoader(object game)
            : this(game.GetType().Assembly) {}

        /// <summary>
        /// Maps the exact file string passed to LoadElement to the instance it returned; later
        /// calls with the same string return that same object, so edits a caller makes to it are
        /// seen by every other caller.
        /// </summary>
        private readonly Dictionary<string, Element> _elementCache = new Dictionary<string, Element>();
        /// <summary>
        /// Same rule as the element cache, for LoadSpriteSheet.
        /// </summary>
        private readonly Dictionary<string, SpriteSheet> _spriteSheetCache = new Dictionary<string, SpriteSheet>();

        /// <summary>
        /// Written at the start of every element and sprite sheet binary and compared with exact
        /// string equality on load; any difference makes the load throw, so change it whenever the
        /// field layout below changes.
        /// </summary>
        public readonly string Version = "0.0.6";

        /// <summary>
        /// Middle part of the resource name; an empty or null value drops that segment in
        /// GetStream. Changing it does not clear the caches, so files already loaded stay as they
        /// were.
        /// </summary>
        public string Directory = "Binary";

        /// <summary>
        /// Appended directly after the lowercased file name, so it must include its leading dot.
        /// </summary>
        public string Extension = ".bin";

        /// <summary>
        /// The other two constructors chain here.
        /// </summary>
        public BinaryLoader(Assembly assembly)
        {
            Assembly = assembly;
            Namespace = Assembly.GetNamespace();
        }

        /// <summary>
        /// Drops every cached element and sheet so the next load re-reads and re-decompresses the
        /// resource; objects already handed out are not changed.
        /// </summary>
        public void ClearCache()
        {
            _elementCache.Clear();
            _spriteSheetCache.Clear();
        }

        /// <summary>
        /// Writes the layout LoadSpriteSheet(BinaryReader, SpriteSheet) expects: Version, an Int16
        /// tile count, then each tile's File string and X, Y, Width, Height. A tile's Sheet is not
        /// written; the reader sets it from the file name passed to LoadSpriteSheet. Nothing here
        /// compresses, while the loader decompresses with gzip, so a caller building a resource
        /// must wrap the writer's stream itself.
        /// </summary>
        public void WriteSpriteSheet(BinaryWriter writer, SpriteSheet sheet)
        {
            // Version goes first so the loader can reject a different layout before reading
            // anything else.
            writer.Write(Version);

            // The count is cast to Int16, so a sheet must hold no more than 32767 tiles for the
            // count to match the tiles that follow.
            writer.Write((Int16)sheet.Tiles.Count);
            foreach(SpriteTile spriteTile in sheet.Tiles.Values) {
                // A null File is stored as an empty string, so it comes back as "" rather than
                // null.
                writer.Write(spriteTile.File ?? string.Empty);
                writer.Write(spriteTile.X);
                writer.Write(spriteTile.Y);
                writer.Write(spriteTile.Width);
                writer.Write(spriteTile.Height);
            }
        }

        /// <summary>
        /// Writes the layout LoadElement(BinaryReader, Element) reads, field for field: Version,
        /// the strings and FramesPerSecond, six nullable position and size values, five transform
        /// values, three flip flags, two alignment bytes, then the states. Like WriteSpriteSheet it
        /// adds no gzip layer.
        /// </summary>
        public void WriteElement(BinaryWriter writer, Element element)
        {
            writer.Write(Version);

            // Null strings become empty strings here and in every writer below, so a round trip
            // never restores null.
            writer.Write(element.File ?? string.Empty);
            writer.Write(element.Name ?? string.Empty);
            writer.Write(element.Type ?? string.Empty);
            writer.Write(element.FramesPerSecond);
            writer.Write(element.InitialState ?? string.Empty);

            // The casts to float? pick the nullable overload, which the reader pairs with
            // ReadNullableSingle, so an absent side or size stays absent after loading.
            writer.Write((float?)element.Left);
            writer.Write((float?)element.Top);
            writer.Write((float?)element.Right);
            writer.Write((float?)element.Bottom);
            writer.Write((float?)element.Width);
            writer.Write((float?)element.Height);

            writer.Write(element.ScaleX);
            writer.Write(element.ScaleY);
            writer.Write(element.Rotate);
            writer.Write(element.OriginX);
            writer.Write(element.OriginY);

            writer.Write(element.FlipHorizontal);
            writer.Write(element.FlipVertical);
            writer.Write(element.AltFlip);

            // Alignments take one byte each, so their enum values must fit in 0 to 255.
            writer.Write((Byte)element.HorizontalAlignment);
            writer.Write((Byte)element.VerticalAlignment);

            // States follow in list order, and the reader appends them in that same order.
            writer.Write((Int16)element.States.Count);
            foreach(ElementState state in element.States)
                WriteElementState(writer, state);
        }

        /// <summary>
        /// Returns the cached element for this exact file string; otherwise opens the resource,
        /// decompresses it with gzip, reads it and caches it. Example: LoadElement("Menu") then
        /// LoadElement("menu") open the same resource, because GetStream lowercases, but give two
        /// separate objects, because the cache key is not lowercased.
        /// </summary>
        public Element LoadElement(string file)
        {
            Element element;
            if (_elementCache.TryGetValue(file, out element))
                return element;

            // GetStream is virtual, so a subclass can change where streams come from; the null
            // check below still applies to whatever it returns.
            using(Stream stream = GetStream(file)) {
                // GetStream returns null when no resource has the built name; this turns that into
                // an exception naming the file as given, before anything is cached.
                if (stream == null)
                    throw new Exception(string.Format(CultureInfo.InvariantCulture, "Missing embedded resource \"{0}\"", file));

                using(GZipStream unzip = new GZipStream(stream, CompressionMode.Decompress))
                using (BinaryReader reader = new BinaryReader(unzip))
                {
                    // The new element is stored in the cache only after its fields are read.
                    element = new Element();
                    // The using blocks dispose the reader, gzip stream and resource stream whether
                    // this read succeeds or throws.
                    LoadElement(reader, element);
                    _elementCache[file] = element;
                }
            }
            return element;
        }

        /// <summary>
        /// Same steps as LoadElement, for sprite sheets. The new sheet's File is the argument
        /// string as given, not the lowercased resource name, and each tile read gets that string
        /// as its Sheet.
        /// </summary>
        public SpriteSheet LoadSpriteSheet(string file)
        {
            SpriteSheet sheet;
            if (_spriteSheetCache.TryGetValue(file, out sheet))
                return sheet;

            using (Stream stream = GetStream(file))
            {
                if (stream == null)
                    throw new Exception(string.Format(CultureInfo.InvariantCulture, "Missing embedded resource \"{0}\"", file));

                using (GZipStream unzip = new GZipStream(stream, CompressionMode.Decompress))
                using (BinaryReader reader = new BinaryReader(unzip)) {
                    sheet = new SpriteSheet {File = file};
                    LoadSpriteSheet(reader, sheet);
                    // Stored only after the read returns, so a failed read caches nothing and a
                    // later call retries.
                    _spriteSheetCache[file] = sheet;
                }
            }
            return sheet;
        }

        /// <summary>
        /// Checks Version first and throws before touching element when it differs, then fills
        /// element in the order WriteElement wrote it.
        /// </summary>
        private void LoadElement(BinaryReader reader, Element element)
        {
            string version = reader.ReadString();
            if (version != Version)
                throw new Exception("The binary you're attempting to load is out of date. Generate new binary");

            element.File = reader.ReadString();
            element.Name = reader.ReadString();
            element.Type = reader.ReadString();
            element.FramesPerSecond = reader.ReadInt16();
            element.InitialState = reader.ReadString();
            element.Left = (ScreenUnit?) reader.ReadNullableSingle();
            element.Top = (ScreenUnit?) reader.ReadNullableSingle();
            element.Right = (ScreenUnit?) reader.ReadNullableSingle();
            element.Bottom = (ScreenUnit?) reader.ReadNullableSingle();
            element.Width = (ScreenUnit?) reader.ReadNullableSingle();
            element.Height = (ScreenUnit?) reader.ReadNullableSingle();
            element.ScaleX = reader.ReadNullableSingle();
            element.ScaleY = reader.ReadNullableSingle();
            element.Rotate = reader.ReadNullableSingle();
            element.OriginX = reader.ReadNullableSingle();
            element.OriginY = reader.ReadNullableSingle();
            element.FlipHorizontal = reader.ReadBoolean();
            element.FlipVertical = reader.ReadBoolean();
            element.AltFlip = reader.ReadBoolean();
            element.HorizontalAlignment = (HorizontalAlignment)reader.ReadByte();
            element.VerticalAlignment = (VerticalAlignment)reader.ReadByte();

            // Each state is read in full, including its children, events and bounds, before the
            // next one starts, since the stream holds no offsets to skip ahead.
            short stateCount = reader.ReadInt16();
            for(short i = 0; i < stateCount; i++)
                element.States.Add(ReadElementState(reader));
        }

        /// <summary>
        /// Tiles are keyed by their own File string, so Tiles is searched by tile name, while each
        /// tile's Sheet holds the sheet's file name.
        /// </summary>
        private void LoadSpriteSheet(BinaryReader reader, SpriteSheet sheet)
        {
            string version = reader.ReadString();
            if (version != Version)
                throw new Exception("The binary you're attempting to load is out of date. Generate new binary");

            // tileCount is a signed Int16, so a negative value makes the loop run zero times.
            short tileCount = reader.ReadInt16();
            for (short i = 0; i < tileCount; i++) {
                SpriteTile spriteTile = new SpriteTile();
                spriteTile.Sheet = sheet.File;
                spriteTile.File = reader.ReadString();
                spriteTile.X = reader.ReadInt16();
                spriteTile.Y = reader.ReadInt16();
                spriteTile.Width = reader.ReadInt16();
                spriteTile.Height = reader.ReadInt16();
                sheet.Tiles[spriteTile.File] = spriteTile;
            }
        }

        /// <summary>
        /// Writes a state as its name, frame and loop fields, then three counted sections:
        /// children, events and bounds. ReadElementState reads them in this order.
        /// </summary>
        private static void WriteElementState(BinaryWriter writer, ElementState state)
        {
            writer.Write(state.Name ?? string.Empty);
            writer.Write(state.MaxFrame);
            writer.Write(state.GoToState ?? string.Empty);
            writer.Write(state.ClickState ?? string.Empty);
            writer.Write(state.Loops);
            writer.Write(state.LoopCount);
            writer.Write(state.LoopStart);
            writer.Write(state.LoopEnd);

            writer.Write((Int16)state.Children.Count);
            // Each child is preceded by one ChildType byte telling the reader which of the three
            // child readers to call. The type tests run ChildElement first, then Sprite, then
            // TextObject.
            foreach (BaseObject baseObject in state.Children) {
                if (baseObject is ChildElement) {
                    writer.Write((Byte)ChildType.ChildElement);
                    WriteChildElement(writer, baseObject as ChildElement);
                }
                else if (baseObject is Sprite) {
                    writer.Write((Byte)ChildType.Sprite);
                    WriteSprite(writer, baseObject as Sprite);
                }
                else if (baseObject is TextObject) {
                    writer.Write((Byte)ChildType.TextObject);
                    WriteTextObject(writer, baseObject as TextObject);
                }
            }

            writer.Write((Int16)state.Events.Count);
            // Only the event values are written; each event carries its own Index, which the
            // reader uses as the key again.
            foreach (KeyValuePair<Int16, Event> e in state.Events)
                WriteEvent(writer, e.Value);

            writer.Write((Int16)state.Bounds.Count);
            foreach (Bounds bounds in state.Bounds)
                WriteBounds(writer, bounds);
        }

        /// <summary>
        /// Mirrors WriteElementState. The three loop fields are read as nullable Int16 values, so
        /// an absent count, start or end stays absent.
        /// </summary>
        public ElementState ReadElementState(BinaryReader reader)
        {
            ElementState state = new ElementState();
            state.Name = reader.ReadString();
            state.MaxFrame = reader.ReadInt16();
            state.GoToState = reader.ReadString();
            state.ClickState = reader.ReadString();
            state.Loops = reader.ReadBoolean();
            state.LoopCount = reader.ReadNullableInt16();
            state.LoopStart = reader.ReadNullableInt16();
            state.LoopEnd = reader.ReadNullableInt16();

            short childCount = reader.ReadInt16();
            for(short i = 0; i < childCount; i++) {
                // A byte matching none of the cases adds no child and reads nothing more for it,
                // so the following byte is taken as the next child's type.
                ChildType childType = (ChildType)reader.ReadByte();
                switch (childType) {
                    case ChildType.Sprite:
                        state.Children.Add(ReadSprite(reader));
                        break;
                    case ChildType.ChildElement:
                        state.Children.Add(ReadChildElement(reader));
                        break;
                    case ChildType.TextObject:
                        state.Children.Add(ReadTextObject(reader));
                        break;
                }
            }

            short eventCount = reader.ReadInt16();
            for (short i = 0; i < eventCount; i++) {
                // Each event is added under the Index read from the stream, the value WriteEvent
                // writes first.
                Event e = ReadEvent(reader);
                state.Events.Add(e.Index, e);
            }

            short boundsCount = reader.ReadInt16();
            for (short i = 0; i < boundsCount; i++)
                state.Bounds.Add(ReadBounds(reader));

            return state;
        }

        /// <summary>
        /// Layout: Index, then the Name and Parameter strings; ReadEvent reads the same three in
        /// the same order.
        /// </summary>
        private static void WriteEvent(BinaryWriter writer, Event e)
        {
            writer.Write(e.Index);
            writer.Write(e.Name ?? string.Empty);
            writer.Write(e.Parameter ?? string.Empty);
        }

        public Event ReadEvent(BinaryReader reader)
        {
            // Object initializer assignments run left to right, so the reads happen in the order
            // WriteEvent wrote the fields.
            return new Event {Index = reader.ReadInt16(), Name = reader.ReadString(), Parameter = reader.ReadString()};
        }

        /// <summary>
        /// The four numbers are cast to plain float, so unlike the nullable element fields each of
        /// them is always present.
        /// </summary>
        private static void WriteBounds(BinaryWriter writer, Bounds bounds)
        {
            writer.Write(bounds.Type ?? string.Empty);
            writer.Write(bounds.Name ?? string.Empty);
            writer.Write((float)bounds.X);
            writer.Write((float)bounds.Y);
            writer.Write((float)bounds.Width);
            writer.Write((float)bounds.Height);
        }

        public Bounds ReadBounds(BinaryReader reader)
        {
            // Same left-to-right rule as ReadEvent: Type, Name, then X, Y, Width, Height.
            return new Bounds {
                Type = reader.ReadString(),
                Name = reader.ReadString(),
                X = (ScreenUnit)reader.ReadSingle(),
                Y = (ScreenUnit)reader.ReadSingle(),
                Width = (ScreenUnit)reader.ReadSingle(),
                Height = (ScreenUnit)reader.ReadSingle()
            };
        }

        /// <summary>
        /// Edges and translation are written as plain floats while Width and Height use the
        /// nullable form; ReadChildElement matches that mix value for value.
        /// </summary>
        private static void WriteChildElement(BinaryWriter writer, ChildElement childElement)
        {
            writer.Write(childElement.File ?? string.Empty);
            writer.Write(childElement.Name ?? string.Empty);
            writer.Write(childElement.Type ?? string.Empty);
            writer.Write(childElement.InitialState ?? string.Empty);

            // Edge order here is Left, Top, Right, Bottom; Sprite and TextObject use Top, Left,
            // Bottom, Right, so each reader must keep its own writer's order.
            writer.Write((float)childElement.Left);
            writer.Write((float)childElement.Top);
            writer.Write((float)childElement.Right);
            writer.Write((float)childElement.Bottom);
            writer.Write((float)childElement.TranslateX);
            writer.Write((float)childElement.TranslateY);
            writer.Write((float?)childElement.Width);
            writer.Write((float?)childElement.Height);
            // ReadChildElement reads scale, rotation and origin with plain ReadSingle.
            writer.Write(childElement.ScaleX);
            writer.Write(childElement.ScaleY);
            writer.Write(childElement.Rotate);
            writer.Write(childElement.OriginX);
            writer.Write(childElement.OriginY);

            writer.Write(childElement.FlipHorizontal);
            writer.Write(childElement.FlipVertical);

            writer.Write((Byte)childElement.HorizontalAlignment);
            writer.Write((Byte)childElement.VerticalAlignment);

            // Frames are written as values only; each frame's Index travels inside it and becomes
            // the key on reading.
            writer.Write((Int16)childElement.Frames.Count);
            foreach(KeyValuePair<Int16, Frame> frame in childElement.Frames)
                WriteFrame(writer, frame.Value);
        }

        /// <summary>
        /// Returns a new child element filled in WriteChildElement's order. Unlike Element it has
        /// no FramesPerSecond, AltFlip or states, only frames.
        /// </summary>
        public ChildElement ReadChildElement(BinaryReader reader)
        {
            ChildElement childElement = new ChildElement();
            childElement.File = reader.ReadString();
            childElement.Name = reader.ReadString();
            childElement.Type = reader.ReadString();
            childElement.InitialState = reader.ReadString();
            childElement.Left = (ScreenUnit)reader.ReadSingle();
            childElement.Top = (ScreenUnit)reader.ReadSingle();
            childElement.Right = (ScreenUnit)reader.ReadSingle();
            childElement.Bottom = (ScreenUnit)reader.ReadSingle();
            childElement.TranslateX = (ScreenUnit)reader.ReadSingle();
            childElement.TranslateY = (ScreenUnit)reader.ReadSingle();
            childElement.Width = (ScreenUnit?)reader.ReadNullableSingle();
            childElement.Height = (ScreenUnit?)reader.ReadNullableSingle();
            childElement.ScaleX = reader.ReadSingle();
            childElement.ScaleY = reader.ReadSingle();
            childElement.Rotate = reader.ReadSingle();
            childElement.OriginX = reader.ReadSingle();
            childElement.OriginY = reader.ReadSingle();

            childElement.FlipHorizontal = reader.ReadBoolean();
            childElement.FlipVertical = reader.ReadBoolean();

            childElement.HorizontalAlignment = (HorizontalAlignment)reader.ReadByte();
            childElement.VerticalAlignment = (VerticalAlignment)reader.ReadByte();

            short frameCount = reader.ReadInt16();
            for (short i = 0; i < frameCount; i++) {
                Frame frame = ReadFrame(reader);
                // Frames are stored under the Index read inside each frame, not under the loop
                // position.
                childElement.Frames[frame.Index] = frame;
            }

            return childElement;
        }

        /// <summary>
        /// Field order: name, type, texture, the two flags, edges as Top, Left, Bottom, Right,
        /// origin, nullable size, translation, scale, rotation, alpha, flips, alignments, frames.
        /// </summary>
        private static void WriteSprite(BinaryWriter writer, Sprite sprite)
        {
            writer.Write(sprite.Name ?? string.Empty);
            writer.Write(sprite.Type ?? string.Empty);
            writer.Write(sprite.Texture ?? string.Empty);
            writer.Write(sprite.Tiled);
            writer.Write(sprite.IgnoreMargins);
            writer.Write((float)sprite.Top);
            writer.Write((float)sprite.Left);
            writer.Write((float)sprite.Bottom);
            writer.Write((float)sprite.Right);
            writer.Write(sprite.OriginX);
            writer.Write(sprite.OriginY);
            writer.Write((float?)sprite.Width);
            writer.Write((float?)sprite.Height);
            writer.Write((float)sprite.TranslateX);
            writer.Write((float)sprite.TranslateY);
            writer.Write(sprite.ScaleX);
            writer.Write(sprite.ScaleY);
            writer.Write(sprite.Rotate);
            // ReadSprite reads Alpha with ReadByte, so it is one byte, 0 to 255.
            writer.Write(sprite.Alpha);
            writer.Write(sprite.FlipHorizontal);
            writer.Write(sprite.FlipVertical);

            writer.Write((Byte)sprite.HorizontalAlignment);
            writer.Write((Byte)sprite.VerticalAlignment);

            writer.Write((Int16)sprite.Frames.Count);
            foreach(KeyValuePair<Int16, Frame> frame in sprite.Frames)
                WriteFrame(writer, frame.Value);
        }

        /// <summary>
        /// Inverse of WriteSprite; moving one field in either method shifts every later value in
        /// the stream, so both must change together.
        /// </summary>
        private static Sprite ReadSprite(BinaryReader reader)
        {
            Sprite sprite = new Sprite();
            sprite.Name = reader.ReadString();
            sprite.Type = reader.ReadString();
            sprite.Texture = reader.ReadString();
            sprite.Tiled = reader.ReadBoolean();
            sprite.IgnoreMargins = reader.ReadBoolean();
            sprite.Top = (ScreenUnit)reader.ReadSingle();
            sprite.Left = (ScreenUnit)reader.ReadSingle();
            sprite.Bottom = (ScreenUnit)reader.ReadSingle();
            sprite.Right = (ScreenUnit)reader.ReadSingle();
            sprite.OriginX = reader.ReadSingle();
            sprite.OriginY = reader.ReadSingle();
            sprite.Width = (ScreenUnit?)reader.ReadNullableSingle();
            sprite.Height = (ScreenUnit?)reader.ReadNullableSingle();
            sprite.TranslateX = (ScreenUnit)reader.ReadSingle();
            sprite.TranslateY = (ScreenUnit)reader.ReadSingle();
            sprite.ScaleX = reader.ReadSingle();
            sprite.ScaleY = reader.ReadSingle();
            sprite.Rotate = reader.ReadSingle();
            sprite.Alpha = reader.ReadByte();
            sprite.FlipHorizontal = reader.ReadBoolean();
            sprite.FlipVertical = reader.ReadBoolean();

            sprite.HorizontalAlignment = (HorizontalAlignment)reader.ReadByte();
            sprite.VerticalAlignment = (VerticalAlignment)reader.ReadByte();

            short frameCount = reader.ReadInt16();
            for (short i = 0; i < frameCount; i++) {
                Frame frame = ReadFrame(reader);
                sprite.Frames[frame.Index] = frame;
            }

            return sprite;
        }

        /// <summary>
        /// After name, type, font, size byte and text key, the position and transform fields follow
        /// in WriteSprite's order. Then come four colour bytes, three alignment bytes, three flags,
        /// a nullable ScaleForeignLatin and the frames.
        /// </summary>
        private static void WriteTextObject(BinaryWriter writer, TextObject textObject)
        {
            writer.Write(textObject.Name ?? string.Empty);
            writer.Write(textObject.Type ?? string.Empty);
            writer.Write(textObject.Font ?? string.Empty);
            // FontSize is stored in one byte, so its enum values must fit in 0 to 255.
            writer.Write((Byte)textObject.FontSize);
            writer.Write(textObject.TextKey ?? string.Empty);
            writer.Write((float)textObject.Top);
            writer.Write((float)textObject.Left);
            writer.Write((float)textObject.Bottom);
            writer.Write((float)textObject.Right);
            writer.Write(textObject.OriginX);
            writer.Write(textObject.OriginY);
            writer.Write((float?)textObject.Width);
            writer.Write((float?)textObject.Height);
            writer.Write((float)textObject.TranslateX);
            writer.Write((float)textObject.TranslateY);
            writer.Write(textObject.ScaleX);
            writer.Write(textObject.ScaleY);
            writer.Write(textObject.Rotate);
            writer.Write(textObject.Red);
            writer.Write(textObject.Green);
            writer.Write(textObject.Blue);
            writer.Write(textObject.Alpha);

            writer.Write((Byte)textObject.HorizontalAlignment);
            writer.Write((Byte)textObject.VerticalAlignment);
            writer.Write((Byte)textObject.TextAlignment);
            writer.Write(textObject.TextWrap);
            writer.Write(textObject.IgnoreSpecialLanguageFlags);
            writer.Write(textObject.IsLiteral);
            writer.Write(textObject.ScaleForeignLatin);

            writer.Write((Int16)textObject.Frames.Count);
            foreach(KeyValuePair<Int16, Frame> frame in textObject.Frames)
                WriteFrame(writer, frame.Value);
        }

        /// <summary>
        /// Inverse of WriteTextObject; in the tail after the colour and alignment bytes,
        /// ScaleForeignLatin is the only value read as nullable.
        /// </summary>
        private static TextObject ReadTextObject(BinaryReader reader)
        {
            TextObject textObject = new TextObject();
            textObject.Name = reader.ReadString();
            textObject.Type = reader.ReadString();
            textObject.Font = reader.ReadString();
            textObject.FontSize = (FontSize)reader.ReadByte();
            textObject.TextKey = reader.ReadString();
            textObject.Top = (ScreenUnit)reader.ReadSingle();
            textObject.Left = (ScreenUnit)reader.ReadSingle();
            textObject.Bottom = (ScreenUnit)reader.ReadSingle();
            textObject.Right = (ScreenUnit)reader.ReadSingle();
            textObject.OriginX = reader.ReadSingle();
            textObject.OriginY = reader.ReadSingle();
            textObject.Width = (ScreenUnit?)reader.ReadNullableSingle();
            textObject.Height = (ScreenUnit?)reader.ReadNullableSingle();
            textObject.TranslateX = (ScreenUnit)reader.ReadSingle();
            textObject.TranslateY = (ScreenUnit)reader.ReadSingle();
            textObject.ScaleX = reader.ReadSingle();
            textObject.ScaleY = reader.ReadSingle();
            textObject.Rotate = reader.ReadSingle();
            textObject.Red = reader.ReadByte();
            textObject.Green = reader.ReadByte();
            textObject.Blue = reader.ReadByte();
            textObject.Alpha = reader.ReadByte();

            textObject.HorizontalAlignment = (HorizontalAlignment)reader.ReadByte();
            textObject.VerticalAlignment = (VerticalAlignment)reader.ReadByte();
            textObject.TextAlignment = (TextAlignment)reader.ReadByte();
            textObject.TextWrap = reader.ReadBoolean();
            textObject.IgnoreSpecialLanguageFlags = reader.ReadBoolean();
            textObject.IsLiteral = reader.ReadBoolean();
            textObject.ScaleForeignLatin = reader.ReadNullableSingle();

            short frameCount = reader.ReadInt16();
            for(short i = 0; i < frameCount; i++) {
                Frame frame = ReadFrame(reader);
                textObject.Frames[frame.Index] = frame;
            }

            return textObject;
        }

        /// <summary>
        /// Every value except Index is written in its nullable form, so each frame property can be
        /// absent, and ReadFrame restores those as null.
        /// </summary>
        private static void WriteFrame(BinaryWriter writer, Frame frame)
        {
            writer.Write(frame.Index);
            writer.Write((float?)frame.Top);
            writer.Write((float?)frame.Left);
            writer.Write((float?)frame.Bottom);
            writer.Write((float?)frame.Right);
            writer.Write(frame.OriginX);
            writer.Write(frame.OriginY);
            writer.Write((float?)frame.Width);
            writer.Write((float?)frame.Height);
            writer.Write((float?)frame.TranslateX);
            writer.Write((float?)frame.TranslateY);
            writer.Write(frame.ScaleX);
            writer.Write(frame.ScaleY);
            writer.Write(frame.Rotate);
            writer.Write(frame.Alpha);
            writer.Write(frame.FlipHorizontal);
            writer.Write(frame.FlipVertical);
        }

        /// <summary>
        /// Reads in WriteFrame's order, starting with the Index that each caller uses as the
        /// frame's key.
        /// </summary>
        private static Frame ReadFrame(BinaryReader reader)
        {
            Frame frame = new Frame();
            frame.Index = reader.ReadInt16();
            frame.Top = (ScreenUnit?)reader.ReadNullableSingle();
            frame.Left = (ScreenUnit?)reader.ReadNullableSingle();
            frame.Bottom = (ScreenUnit?)reader.ReadNullableSingle();
            frame.Right = (ScreenUnit?)reader.ReadNullableSingle();
            frame.OriginX = reader.ReadNullableSingle();
            frame.OriginY = reader.ReadNullableSingle();
            frame.Width = (ScreenUnit?)reader.ReadNullableSingle();
            frame.Height = (ScreenUnit?)reader.ReadNullableSingle();
            frame.TranslateX = (ScreenUnit?)reader.ReadNullableSingle();
            frame.TranslateY = (ScreenUnit?)reader.ReadNullableSingle();
            frame.ScaleX = reader.ReadNullableSingle();
            frame.ScaleY = reader.ReadNullableSingle();
            frame.Rotate = reader.ReadNullableSingle();
            frame.Alpha = reader.ReadNullableByte();
            frame.FlipHorizontal = reader.ReadNullableBoolean();
            frame.FlipVertical = reader.ReadNullableBoolean();
            return frame;
        }

        /// <summary>
        /// Builds the resource name as Namespace, then Directory, then the file name in lowercase,
        /// joined with dots, then Extension. For example, Namespace "Game", Directory "Binary" and
        /// file "Menu" give "Game.Binary.menu.bin". Returns null when the assembly has no resource
        /// by that name.
        /// </summary>
        protected virtual Stream GetStream(string file)
        {
            StringBuilder sb = new StringBuilder(Namespace);
            // With an empty Directory the segment and its dot are skipped: Namespace "Game" and
            // file "Menu" give "Game.menu.bin".
            if (!string.IsNullOrEmpty(Directory)) {
                sb.Append('.');
                sb.Append(Directory);
            }
            sb.Append('.');
            // Only the file name is lowercased; Namespace, Directory and Extension keep their
            // case, and GetManifestResourceStream matches names case-sensitively.
            sb.Append(file.ToLower());
            sb.Append(Extension);
            return Assembly.GetManifestResourceStream(sb.ToString());
        }
    }
}
