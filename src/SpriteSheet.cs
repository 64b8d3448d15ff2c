/*
 * Maps string keys to SpriteTile entries for one sheet file, creates the dictionary on first
 * access, and dumps every tile.
 */
using System.Collections.Generic;
using System.Text;

namespace Blendgine.Core
{
    public class SpriteSheet
    {
        private Dictionary<string, SpriteTile> _tiles;
        public string File;

        public Dictionary<string, SpriteTile> Tiles
        {
            get { return _tiles ?? (_tiles = new Dictionary<string, SpriteTile>()); }
            set { _tiles = value; }
        }

        public override string ToString()
        {
            StringBuilder writer = new StringBuilder();
            writer.AppendLine("[SpriteSheet]");
            writer.Append("File: ");
            writer.AppendLine(File);

            writer.AppendLine("Tiles: ");
            // Only values are printed, not keys, in the dictionary's enumeration order, which is
            // not guaranteed to be insertion order.
            foreach (var tile in Tiles.Values)
            {
                writer.AppendLine(tile.ToString());
            }

            return writer.ToString();
        }
    }
}
