/*
 * A persisted model holding a list of colors, starting empty.
 */
using System.Collections.Generic;
using System.Windows.Media;
using Galbetor.Database;

namespace Galbetor.UI
{
    internal class ColorHistory : BaseModel
    {
        public List<Color> History { get; set; }

        public ColorHistory()
        {
            this.History = new List<Color>();
        }
    }
}
