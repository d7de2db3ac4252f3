using System;

namespace TellaDor.Services.DeformableTerrains
{
    /// <summary>
    /// The own (pre-AGX) deformable-terrain service; its tile event arguments are shared with the AGX one.
    /// </summary>
    public class DeformableTerrainService
    {
        /// <summary>
        /// A modified tile of a terrain zone.
        /// </summary>
        public class TileModifiedEventArgs : EventArgs
        {
        }
    }
}
