/*
 * Builds SpriteSheet and Element objects from JSON documents, read either from files under
 * RootDirectory or from resources embedded in Assembly, as FromFile selects. The public Load
 * methods create an empty object and hand it to a private overload, which parses through LoadJson
 * and walks each JSON object's properties with a switch on the key, skipping keys it does not
 * know. An element's states are filled by helper loaders for children, events and bounds. These
 * report each parsed item through a callback, so the caller can both store it and update the
 * state's highest frame number. Angles are converted from degrees to radians, and image paths are
 * reduced to bare names by FixPath.
 */
using System;
using System.IO;
using System.Reflection;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Blendgine.Core.Conversion
{
    public class JsonLoader
    {
        public const string projectName = "Blendgine.XNA.Example";
        /// <summary>
        /// Format string for embedded resource names, where {0} takes the file name; callers append
        /// the extension, ".json" in LoadJson or ".bin" in GetStream.
        /// </summary>
        public const string ResourcePath = projectName + ".Resources.{0}";

        /// <summary>
        /// Base folder for file loading, used only when FromFile is true; when it is null or empty,
        /// the file name is opened exactly as given.
        /// </summary>
        public string RootDirectory;
        /// <summary>
        /// Selects the source for every load: true reads from the file system, and false reads from
        /// the manifest resources of Assembly.
        /// </summary>
        public bool FromFile;
        /// <summary>
        /// Assembly whose manifest resources are searched when FromFile is false; it defaults to
        /// the entry assembly and can be replaced before loading.
        /// </summary>
        public Assembly Assembly = Assembly.GetEntryAssembly();

        /// <summary>
        /// Opens the raw stream for a file. In file mode it uses the path as given, with no
        /// RootDirectory or extension added; otherwise it uses the resource named from ResourcePath
        /// with ".bin" appended, which GetManifestResourceStream returns as null when no such
        /// resource exists.
        /// </summary>
        private Stream GetStream(string file)
        {
            if (FromFile)
            {
                return File.OpenRead(file);
            }

            var resourceName = string.Format(CultureInfo.InvariantCulture, ResourcePath, file);
            resourceName = resourceName + ".bin";

            return Assembly.GetManifestResourceStream(resourceName);
        }

        /// <summary>
        /// Resolves a file-mode path. Example: RootDirectory "Content" and file "hero" give
        /// Content/hero.json through Path.Combine, while "hero.JSON" keeps its own extension
        /// because the check ignores case.
        /// </summary>
        private string GetPath(string file)
        {
            if (string.IsNullOrEmpty(RootDirectory))
            {
                return file;
            }

            var jsonFile = !file.EndsWith(".json", StringComparison.OrdinalIgnoreCase)
                               ? file + ".json"
                               : file;
            return Path.Combine(RootDirectory, jsonFile);
        }

        #region Public

        /// <summary>
        /// Public entry point for a sprite sheet; it throws from LoadJson when the source cannot be
        /// opened.
        /// </summary>
        public SpriteSheet LoadSpriteSheet(string file)
        {
            var sheet = new SpriteSheet();

            LoadSpriteSheet(file, sheet);

            return sheet;
        }

        /// <summary>
        /// Reads an atlas-style document: the optional "meta" object supplies the sheet image name,
        /// and each entry of "frames" becomes a SpriteTile.
        /// </summary>
        private void LoadSpriteSheet(string file, SpriteSheet sheet)
        {
            var json = LoadJson(file);

            var jsonMeta = json["meta"];

            if (jsonMeta != null)
            {
                sheet.File = FixPath(jsonMeta["image"].Value<string>());
            }

            SpriteTile tile;

            var jsonTiles = json["frames"];

            // Each entry of the frames array is cast to JObject, so the frames must be given as an
            // array of objects.
            foreach (JObject jsonTile in jsonTiles)
            {
                tile = new SpriteTile();

                foreach (var jsonTileProperty in jsonTile)
                {
                    switch (jsonTileProperty.Key)
                    {
                        case "filename":
                            tile.File = FixPath(jsonTileProperty.Value.Value<string>());

                            break;
                        case "frame":
                            // Each of x, y, w and h is optional, and a missing one leaves the
                            // tile's default in place.
                            var jsonFrame = jsonTileProperty.Value["x"];

                            if (jsonFrame != null)
                            {
                                tile.X = jsonFrame.Value<short>();
                            }

                            jsonFrame = jsonTileProperty.Value["y"];

                            if (jsonFrame != null)
                            {
                                tile.Y = jsonFrame.Value<short>();
                            }

                            jsonFrame = jsonTileProperty.Value["w"];

                            if (jsonFrame != null)
                            {
                                tile.Width = jsonFrame.Value<short>();
                            }

                            jsonFrame = jsonTileProperty.Value["h"];

                            if (jsonFrame != null)
                            {
                                tile.Height = jsonFrame.Value<short>();
                            }

                            break;
                        default:
                            break;
                    }
                }

                // Tiles are keyed by their cleaned file name, so when two frames reduce to the
                // same name, only the later one is kept.
                sheet.Tiles[tile.File] = tile;
            }
        }

        /// <summary>
        /// Like LoadSpriteSheet, it creates the object and fills it through the private overload.
        /// </summary>
        public Element LoadElement(string file)
        {
            var element = new Element();

            LoadElement(file, element);

            return element;
        }

        /// <summary>
        /// Parses an element document into scale, size and a list of states; each state collects
        /// children, events, loop settings, a follow-up state name and bounds.
        /// </summary>
        private void LoadElement(string file, Element element)
        {
            var json = LoadJson(file);

            // The element's File is the text before the first dot of the name passed in, so
            // "hero.json" becomes "hero"; unlike FixPath, this keeps any directory part.
            element.File = file.Split('.')[0];

            // AltFlip is set to true for every element loaded here, whatever the JSON contains.
            element.AltFlip = true;

            // Scale defaults to 1 when the document has no scaleX or scaleY.
            element.ScaleX = 1F;
            var jsonToken = json["scaleX"];

            if (jsonToken != null)
            {
                element.ScaleX = jsonToken.Value<float>();
            }

            element.ScaleY = 1F;
            jsonToken = json["scaleY"];

            if (jsonToken != null)
            {
                element.ScaleY = jsonToken.Value<float>();
            }

            jsonToken = json["width"];

            if (jsonToken != null)
            {
                // Width and height are read as floats and cast to ScreenUnit; when they are
                // absent, the Element's defaults stay.
                element.Width = (ScreenUnit)jsonToken.Value<float>();
            }

            jsonToken = json["height"];

            if (jsonToken != null)
            {
                element.Height = (ScreenUnit)jsonToken.Value<float>();
            }

            ElementState state;

            var jsonStates = json["states"];

            // For each state we'll have a collection of Objects
            foreach (JObject jsonState in jsonStates)
            {
                // A new ElementState is made for each array entry. The lambdas below capture this
                // variable and run synchronously inside LoadChild and LoadEvents, so each one
                // updates the state created in the current iteration.
                state = new ElementState();

                foreach (var jsonProperty in jsonState)
                {
                    switch (jsonProperty.Key)
                    {
                        case "name":
                            state.Name = jsonProperty.Value.Value<string>();
                            break;
                        case "children":
                            var childrenJsonState = jsonProperty.Value.Value<JArray>();

                            LoadChild(childrenJsonState, child =>
                                {
                                    state.Children.Add(child);

                                    // MaxFrame becomes the highest MaxFrame among the children.
                                    // Together with the loopEnd check below it forms a running
                                    // maximum, so the order of "children" and "looping" in the
                                    // JSON does not change the result. Example: children ending at
                                    // 12 and 8 with a loopEnd of 20 give 20.
                                    if (child.MaxFrame > state.MaxFrame)
                                    {
                                        state.MaxFrame = child.MaxFrame;
                                    }
                                });
                            break;
                        case "events":
                            var eventsJsonState = jsonProperty.Value.Value<JArray>();

                            LoadEvents(eventsJsonState, e =>
                            {
                                // Events are stored keyed by their Index.
                                state.Events.Add(e.Index, e);
                            });
                            break;
                        case "looping":
                            // Each looping field is optional, and absent ones keep the state's
                            // defaults.
                            jsonToken = jsonProperty.Value["loops"];

                            if (jsonToken != null)
                            {
                                state.Loops = jsonToken.Value<bool>();
                            }

                            jsonToken = jsonProperty.Value["loopStart"];

                            if (jsonToken != null)
                            {
                                state.LoopStart = jsonToken.Value<short>();
                            }

                            jsonToken = jsonProperty.Value["loopEnd"];

                            if (jsonToken != null)
                            {
                                state.LoopEnd = jsonToken.Value<short>();

                                // MaxFrame needs to account for the loop
                                if (state.LoopEnd > state.MaxFrame)
                                {
                                    state.MaxFrame = state.LoopEnd.Value;
                                }
                            }

                            jsonToken = jsonProperty.Value["loopCount"];

                            if (jsonToken != null)
                            {
                                state.LoopCount = jsonToken.Value<short>();
                            }

                            break;
                        case "goToState":
                            state.GoToState = jsonProperty.Value.Value<string>();
                            break;
                        case "bounds":
                            var jsonBounds = jsonProperty.Value.Value<JArray>();

                            // Bounds are appended in array order.
                            LoadBounds(jsonBounds, bounds => state.Bounds.Add(bounds));
                            break;
                        default:
                            break;
                    }
                }

                // States are appended in document order.
                element.States.Add(state);
            }
        }

        /// <summary>
        /// Builds one Bounds per object in the array. Here x, y, width and height are read as
        /// integers before the ScreenUnit cast, unlike sprite coordinates, which are read as
        /// floats.
        /// </summary>
        private void LoadBounds(JArray stateValue, Action<Bounds> callback)
        {
            foreach (JObject boundsObject in stateValue)
            {
                var bounds = new Bounds();

                foreach (var property in boundsObject)
                {
                    switch (property.Key)
                    {
                        case "name":
                            bounds.Name = property.Value.Value<string>();
                            break;

                        case "type":
                            bounds.Type = property.Value.Value<string>();
                            break;

                        case "x":
                            bounds.X = (ScreenUnit)property.Value.Value<int>();
                            break;

                        case "y":
                            bounds.Y = (ScreenUnit)property.Value.Value<int>();
                            break;

                        case "width":
                            bounds.Width = (ScreenUnit)property.Value.Value<int>();
                            break;

                        case "height":
                            bounds.Height = (ScreenUnit)property.Value.Value<int>();
                            break;

                        // Anything else

                        default:
                            break;
                    }
                }

                callback(bounds);
            }
        }

        /// <summary>
        /// Dispatches each child on its childType: exactly "childElement" loads a nested element
        /// reference, and every other value is loaded as a sprite.
        /// </summary>
        private void LoadChild(JArray stateValue, Action<BaseObject> callback)
        {
            string childType;

            foreach (JObject jsonChild in stateValue)
            {
                childType = jsonChild["childType"].Value<string>();

                if (childType == "childElement")
                {
                    var childElement = LoadChildElement(jsonChild);

                    callback(childElement);
                }
                else
                {
                    var sprite = LoadSprite(jsonChild);

                    callback(sprite);
                }
            }
        }

        /// <summary>
        /// Builds one Event per object from index, name and parameter, and passes each to the
        /// callback in array order.
        /// </summary>
        private void LoadEvents(JArray stateValue, Action<Event> callback)
        {
            foreach (JObject eventObject in stateValue)
            {
                var eEvent = new Event();

                foreach (var property in eventObject)
                {
                    switch (property.Key)
                    {
                        case "index":
                            eEvent.Index = property.Value.Value<short>();
                            break;

                        case "name":
                            eEvent.Name = property.Value.Value<string>();
                            break;

                        case "parameter":
                            eEvent.Parameter = property.Value.Value<string>();
                            break;

                        // Anything else

                        default:
                            break;
                    }
                }

                callback(eEvent);
            }
        }

        /// <summary>
        /// Starts the sprite with zero margins and origin, unit scale and IgnoreMargins true, then
        /// overrides fields from whichever keys are present.
        /// </summary>
        private Sprite LoadSprite(JObject jsonSprite)
        {
            var sprite = new Sprite();

            sprite.Left = (ScreenUnit)0;
            sprite.Right = (ScreenUnit)0;
            sprite.Top = (ScreenUnit)0;
            sprite.Bottom = (ScreenUnit)0;
            sprite.OriginX = 0;
            sprite.OriginY = 0;
            sprite.ScaleX = 1;
            sprite.ScaleY = 1;
            sprite.IgnoreMargins = true;

            foreach (var p in jsonSprite)
            {
                switch (p.Key)
                {
                    case "alpha":
                        sprite.Alpha = p.Value.Value<byte>();
                        break;

                    case "rotate":
                        // The JSON gives degrees, and multiplying by ToRadians converts them, so
                        // 90 becomes about 1.5708.
                        sprite.Rotate = p.Value.Value<float>() * ToRadians;
                        break;

                    case "x":
                        sprite.TranslateX = (ScreenUnit)p.Value.Value<float>();
                        break;

                    case "y":
                        sprite.TranslateY = (ScreenUnit)p.Value.Value<float>();
                        break;

                    case "width":
                        sprite.Width = (ScreenUnit)p.Value.Value<float>();
                        break;

                    case "height":
                        sprite.Height = (ScreenUnit)p.Value.Value<float>();
                        break;

                    case "name":
                    // Both keys set Texture, so when both appear, the one later in the object
                    // wins.
                    case "imageFileName":
                        sprite.Texture = FixPath(p.Value.Value<string>());
                        break;

                    case "type":
                        sprite.Type = p.Value.Value<string>();
                        break;

                    case "tiled":
                        sprite.Tiled = p.Value.Value<bool>();
                        break;

                    case "frames":
                        var frames = p.Value.Value<JArray>();

                        LoadFrames(frames, frame =>
                        {
                            // Frames are keyed by Index, so a repeated index replaces the earlier
                            // frame; MaxFrame tracks the highest index seen.
                            sprite.Frames[frame.Index] = frame;

                            if (frame.Index > sprite.MaxFrame)
                            {
                                sprite.MaxFrame = frame.Index;
                            }
                        });
                        break;

                    case "flipH":
                        sprite.FlipHorizontal = p.Value.Value<bool>();
                        break;

                    case "flipV":
                        sprite.FlipVertical = p.Value.Value<bool>();
                        break;

                    case "alignH":
                        // An alignment string other than the listed ones leaves the current
                        // alignment unchanged; alignV below behaves the same way.
                        switch (p.Value.Value<string>())
                        {
                            case "left":
                                sprite.HorizontalAlignment = HorizontalAlignment.Left;
                                break;

                            case "center":
                                sprite.HorizontalAlignment = HorizontalAlignment.Center;
                                break;

                            case "right":
                                sprite.HorizontalAlignment = HorizontalAlignment.Right;
                                break;
                        }
                        break;

                    case "alignV":
                        switch (p.Value.Value<string>())
                        {
                            case "top":
                                sprite.VerticalAlignment = VerticalAlignment.Top;
                                break;

                            case "center":
                                sprite.VerticalAlignment = VerticalAlignment.Center;
                                break;

                            case "bottom":
                                sprite.VerticalAlignment = VerticalAlignment.Bottom;
                                break;
                        }
                        break;
                    // Anything else
                    default:
                        break;
                }
            }

            return sprite;
        }

        /// <summary>
        /// Uses the same defaults as LoadSprite, but here "name" sets the child's Name rather than
        /// a texture and "file" names the element to load; flip and tiled keys are not read.
        /// </summary>
        private ChildElement LoadChildElement(JObject jsonChildElement)
        {
            var childElement = new ChildElement();

            childElement.Left = (ScreenUnit)0;
            childElement.Right = (ScreenUnit)0;
            childElement.Top = (ScreenUnit)0;
            childElement.Bottom = (ScreenUnit)0;
            childElement.OriginX = 0;
            childElement.OriginY = 0;
            childElement.ScaleX = 1;
            childElement.ScaleY = 1;
            childElement.IgnoreMargins = true;

            foreach (var p in jsonChildElement)
            {
                switch (p.Key)
                {
                    case "name":
                        childElement.Name = p.Value.Value<string>();
                        break;

                    case "type":
                        childElement.Type = p.Value.Value<string>();
                        break;

                    case "file":
                        // Reduced by FixPath, so a path such as "elements/door.json" becomes
                        // "door".
                        childElement.File = FixPath(p.Value.Value<string>());
                        break;

                    case "initialState":
                        childElement.InitialState = p.Value.Value<string>();
                        break;

                    case "alpha":
                        childElement.Alpha = p.Value.Value<byte>();
                        break;

                    case "rotate":
                        childElement.Rotate = p.Value.Value<float>() * ToRadians;
                        break;

                    case "x":
                        childElement.TranslateX = (ScreenUnit)p.Value.Value<float>();
                        break;

                    case "y":
                        childElement.TranslateY = (ScreenUnit)p.Value.Value<float>();
                        break;

                    case "width":
                        childElement.Width = (ScreenUnit)p.Value.Value<float>();
                        break;

                    case "height":
                        childElement.Height = (ScreenUnit)p.Value.Value<float>();
                        break;
                    case "frames":
                        var frames = p.Value.Value<JArray>();

                        // Frames are handled the same way as for sprites: the last frame for each
                        // index wins, and MaxFrame is the highest index.
                        LoadFrames(frames, frame =>
                            {
                                childElement.Frames[frame.Index] = frame;

                                if (frame.Index > childElement.MaxFrame)
                                {
                                    childElement.MaxFrame = frame.Index;
                                }
                            });
                        break;

                    case "alignH":
                        switch (p.Value.Value<string>())
                        {
                            case "left":
                                childElement.HorizontalAlignment = HorizontalAlignment.Left;
                                break;

                            case "center":
                                childElement.HorizontalAlignment = HorizontalAlignment.Center;
                                break;

                            case "right":
                                childElement.HorizontalAlignment = HorizontalAlignment.Right;
                                break;
                        }
                        break;

                    case "alignV":
                        switch (p.Value.Value<string>())
                        {
                            case "top":
                                childElement.VerticalAlignment = VerticalAlignment.Top;
                                break;

                            case "center":
                                childElement.VerticalAlignment = VerticalAlignment.Center;
                                break;

                            case "bottom":
                                childElement.VerticalAlignment = VerticalAlignment.Bottom;
                                break;
                        }
                        break;
                        // Anything else
                    default:
                        break;
                }
            }

            return childElement;
        }
        #endregion

        #region Private

        /// <summary>
        /// Degrees-to-radians factor, pi divided by 180, applied to every rotate value in this
        /// class.
        /// </summary>
        public const float ToRadians = (float)Math.PI/180.0f;

        private static string FixPath(string path)
        {
            return Path.GetFileNameWithoutExtension(path).Replace("@2x", string.Empty);
        }

        /// <summary>
        /// Parses frame objects and hands each to the callback in array order; a null array
        /// produces no callbacks, and unknown keys are skipped.
        /// </summary>
        private static void LoadFrames(JArray jsonFrames, Action<Frame> callback, bool scalar = true)
        {
            if (jsonFrames != null)
            {
                Frame frame;

                foreach (JObject jsonFrame in jsonFrames)
                {
                    frame = new Frame();

                    foreach (var jsonProperty in jsonFrame)
                    {
                        switch (jsonProperty.Key)
                        {
                            case "index":
                                frame.Index = jsonProperty.Value.Value<short>();
                                break;
                            case "x":
                                frame.TranslateX = (ScreenUnit)jsonProperty.Value.Value<float>();
                                break;
                            case "y":
                                frame.TranslateY = (ScreenUnit)jsonProperty.Value.Value<float>();
                                break;
                            case "width":
                                frame.Width = (ScreenUnit)jsonProperty.Value.Value<float>();
                                break;
                            case "height":
                                frame.Height = (ScreenUnit)jsonProperty.Value.Value<float>();
                                break;
                            case "scale":
                                // A single scale value applies to both axes.
                                frame.ScaleX = jsonProperty.Value.Value<float>();
                                frame.ScaleY = jsonProperty.Value.Value<float>();
                                break;
                            case "alpha":
                                frame.Alpha = jsonProperty.Value.Value<byte>();
                                break;
                            case "rotate":
                                frame.Rotate = jsonProperty.Value.Value<float>() * ToRadians;
                                break;
                        }
                    }

                    callback(frame);
                }
            }
        }

        /// <summary>
        /// Opens the JSON source and parses it into a JObject. In file mode it goes through
        /// GetPath; otherwise it uses the resource named by ResourcePath plus ".json", so "hero"
        /// becomes Blendgine.XNA.Example.Resources.hero.json.
        /// </summary>
        private JObject LoadJson(string file)
        {
            const string extension = ".json";

            using (var stream = FromFile
                                ? File.OpenRead(GetPath(file))
                                : Assembly.GetManifestResourceStream(string.Format(CultureInfo.InvariantCulture, ResourcePath, file) + extension))
            {
                // GetManifestResourceStream returns null for a missing resource, so this turns
                // that case into an exception naming the file; File.OpenRead throws on its own
                // when a file is missing.
                if (stream == null)
                {
                    throw new Exception("Could not load JSON: " + file);
                }

                // The nested using blocks dispose the readers and the stream once JObject.Load has
                // read the whole document.
                using (var streamReader = new StreamReader(stream))
                {
                    using (var jsonReader = new JsonTextReader(streamReader))
                    {
                        return JObject.Load(jsonReader);
                    }
                }
            }
        }
        #endregion
    }
}
