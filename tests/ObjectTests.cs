/*
 * Checks that CopyTo copies every public field of a ChildElement and shares its frame collection,
 * and how object and frame dumps print screen units.
 */
using System;
using Xunit;

namespace Blendgine.Core.Tests
{
    public class ObjectTests
    {
        [Fact]
        public void CopyToCopiesListedFieldsAndSharesFrames()
        {
            // Every public field gets a non-default value, so the reflection loop fails on any
            // field CopyTo leaves out.
            var source = new ChildElement
            {
                Name = "hat", File = "hat", InitialState = "spin", Left = 1f, Top = 2f, Right = 3f, Bottom = 4f,
                Width = 5f, Height = 6f, ScaleX = 2, ScaleY = 3, OriginX = 0.5f, OriginY = 0.25f, Rotate = 1,
                FlipHorizontal = true, FlipVertical = true, HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Bottom, IgnoreMargins = true, InitialFrame = 7,
                Type = "prop", TranslateX = 8f, TranslateY = 9f, MaxFrame = 10, Alpha = 11
            };
            source.Frames[3] = new Frame { Index = 3 };
            var copy = new ChildElement();

            source.CopyTo(copy);

            foreach (var field in typeof(ChildElement).GetFields())
            {
                Assert.Equal(field.GetValue(source), field.GetValue(copy));
            }
            // The frames are the same collection object, not a copy, so changes through either
            // object show in both.
            Assert.Same(source.Frames, copy.Frames);
        }

        [Fact]
        public void DumpsPrintScreenUnitValues()
        {
            var frame = new Frame { Index = 1, TranslateX = 12.5f }.ToString();
            Assert.Contains("TranslateX: " + 12.5f + Environment.NewLine, frame);
            // A frame's dump omits layout fields such as Left, while a sprite prints an unset
            // Width as an empty value after its label.
            Assert.DoesNotContain("Left: ", frame);

            var sprite = new Sprite { Left = 7.5f }.ToString();
            Assert.Contains("Left: " + 7.5f + Environment.NewLine, sprite);
            Assert.Contains("Width: " + Environment.NewLine, sprite);
        }
    }
}
