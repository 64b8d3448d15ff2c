/*
 * Exercises the JSON loader on files written to fresh temporary directories and on the example
 * game's embedded resources, checking how tiles, states, children, frames, events, bounds and
 * looping are read. The last test shows screen units are multiplied by Screen.Scale when created,
 * so it changes that global and restores it; the assembly attribute runs test classes one at a
 * time so no other load sees scale 2 meanwhile.
 */
using System;
using System.IO;
using System.Linq;
using Blendgine.Core.Conversion;
using Blendgine.XNA.Example;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Blendgine.Core.Tests
{
    public class JsonLoaderTests
    {
        private const string Hero = @"{
            'width': 200, 'height': 300,
            'states': [
              { 'name': 'idle', 'goToState': 'walk',
                'children': [
                  { 'childType': 'sprite', 'name': 'body@2x.png', 'alignH': 'center', 'alignV': 'bottom',
                    'frames': [ { 'index': 12, 'x': 5, 'y': 6, 'scale': 1.5, 'alpha': 128, 'rotate': 90 } ] },
                  { 'childType': 'childElement', 'name': 'hat', 'file': 'hats/hat@2x.json', 'initialState': 'spin',
                    'x': 40, 'y': -10, 'frames': [ { 'index': 8 } ] } ],
                'events': [ { 'index': 12, 'name': 'step', 'parameter': 'left' } ],
                'looping': { 'loops': true, 'loopStart': 2, 'loopEnd': 20, 'loopCount': 3 },
                'bounds': [ { 'name': 'hit', 'type': 'rect', 'x': 1, 'y': 2, 'width': 100, 'height': 150 } ] },
              { 'name': 'walk', 'goToState': 'idle',
                'looping': { 'loopEnd': 3 },
                'children': [ { 'childType': 'sprite', 'imageFileName': 'legs.png', 'flipH': true,
                                'frames': [ { 'index': 6 } ] } ] } ] }";

        /// <summary>
        /// Each call writes name.json into a new randomly named temp directory, so loaders built by
        /// different tests never read each other's files.
        /// </summary>
        private static JsonLoader Loader(string name, string json)
        {
            var dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, name + ".json"), json);
            return new JsonLoader { FromFile = true, RootDirectory = dir };
        }

        [Fact]
        public void LoadsSpriteSheetTilesByCleanedFileName()
        {
            var sheet = Loader("sheet", @"{ 'frames': [
                { 'filename': 'body@2x.png', 'frame': { 'x': 1, 'y': 2, 'w': 30, 'h': 40 } },
                { 'filename': 'legs.png', 'frame': { 'x': 31, 'y': 0, 'w': 10, 'h': 20 } } ],
                'meta': { 'image': 'images/sheet@2x.png' } }").LoadSpriteSheet("sheet");

            Assert.Equal("sheet", sheet.File);
            Assert.Equal(new[] { "body", "legs" }, sheet.Tiles.Keys);
            var body = sheet.Tiles["body"];
            Assert.Equal(new short[] { 1, 2, 30, 40 }, new[] { body.X, body.Y, body.Width, body.Height });
        }

        [Fact]
        public void LoadsElementStatesChildrenFramesEventsAndBounds()
        {
            var element = Loader("hero", Hero).LoadElement("hero");

            Assert.Equal("hero", element.File);
            // With no scale in the JSON both scales stay at 1, and at Screen.Scale 1 width and
            // height come through unchanged.
            Assert.Equal(1f, element.ScaleX);
            Assert.Equal(1f, element.ScaleY);
            Assert.Equal(200f, (float)element.Width);
            Assert.Equal(300f, (float)element.Height);
            Assert.Equal(new[] { "idle", "walk" }, element.States.Select(s => s.Name));
            Assert.Equal(new[] { "walk", "idle" }, element.States.Select(s => s.GoToState));

            var idle = element.States[0];
            var body = Assert.IsType<Sprite>(idle.Children[0]);
            Assert.Equal("body", body.Texture);
            Assert.Equal(HorizontalAlignment.Center, body.HorizontalAlignment);
            Assert.Equal(VerticalAlignment.Bottom, body.VerticalAlignment);
            var frame = body.Frames[12];
            Assert.Equal(12, frame.Index);
            Assert.Equal(5f, (float)frame.TranslateX);
            Assert.Equal(6f, (float)frame.TranslateY);
            // One scale value sets both ScaleX and ScaleY.
            Assert.Equal(1.5f, frame.ScaleX);
            Assert.Equal(1.5f, frame.ScaleY);
            Assert.Equal((byte)128, frame.Alpha);
            // Rotate is given in degrees and read as radians: 90 becomes about 1.5708, checked to
            // four decimal places.
            Assert.Equal(1.5708f, frame.Rotate.Value, 4);

            var hat = Assert.IsType<ChildElement>(idle.Children[1]);
            Assert.Equal("hat", hat.Name);
            Assert.Equal("hat", hat.File);
            Assert.Equal("spin", hat.InitialState);
            Assert.Equal(40f, (float)hat.TranslateX);
            Assert.Equal(-10f, (float)hat.TranslateY);
            // The child's MaxFrame comes from its only frame, index 8.
            Assert.Equal(8, hat.MaxFrame);

            // loopEnd 20 is beyond the children's frames; in walk, loopEnd 3 is below frame 6.
            Assert.Equal(20, idle.MaxFrame);
            Assert.Equal(6, element.States[1].MaxFrame);
            Assert.True(idle.Loops);
            Assert.Equal((short)2, idle.LoopStart);
            Assert.Equal((short)3, idle.LoopCount);
            // Events are stored under the frame index they fire on.
            Assert.Equal("step", idle.Events[12].Name);
            Assert.Equal("left", idle.Events[12].Parameter);
            var bounds = Assert.Single(idle.Bounds);
            Assert.Equal(new object[] { "hit", "rect", 1f, 2f, 100f, 150f },
                new object[] { bounds.Name, bounds.Type, (float)bounds.X, (float)bounds.Y, (float)bounds.Width, (float)bounds.Height });

            var legs = Assert.IsType<Sprite>(element.States[1].Children[0]);
            Assert.Equal("legs", legs.Texture);
            Assert.True(legs.FlipHorizontal);
        }

        [Fact]
        public void JsonLoaderReadsEmbeddedResources()
        {
            var loader = new JsonLoader { Assembly = typeof(Program).Assembly };

            Assert.Equal(3, loader.LoadSpriteSheet(Program.SheetName).Tiles.Count);
            Assert.Equal(2, loader.LoadElement(Program.ElementName).States.Count);
            // A name with no embedded resource fails with this exact message, naming the file.
            var error = Assert.Throws<Exception>(() => loader.LoadElement("villain"));
            Assert.Equal("Could not load JSON: villain", error.Message);
        }

        [Fact]
        public void ScreenUnitsAreScaledWhenMade()
        {
            try
            {
                // The finally block puts the global back to 1 even when an assertion fails.
                Screen.Scale = 2;
                // The float becomes an already-scaled screen unit: 10 at scale 2 holds 20, and
                // reading it back as a float gives 20, not 10.
                ScreenUnit unit = 10f;
                Assert.Equal(20f, unit.Value);
                Assert.Equal(20f, (float)unit);
                // Element width 200 in the JSON likewise loads as 400.
                Assert.Equal(400f, (float)Loader("hero", Hero).LoadElement("hero").Width);
            }
            finally
            {
                Screen.Scale = 1;
            }
        }
    }
}
