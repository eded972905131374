using System;
using System.Drawing;
using Selnevel.Dpp.Dsf.Utility;

namespace Selnevel.Dpp.Dsf.Image
{
    /// <summary>
    /// Immutable request: both values are fixed by the constructor and only readable afterwards,
    /// since the setters are private and nothing else in the class assigns them.
    /// </summary>
    public class DSFSaveImage
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="path">file path. Please ensure that the path exists prior to invoking the constructor. </param>
        /// <param name="type">Type of the saving image.</param>
        public DSFSaveImage(string path, DSFFileType type)
        {
            // The path is stored as given, without checks for null or existence.
            FilePath = path;
            FileType = type;
        }

        /// <summary>
        /// get save file path.
        /// </summary>
        public string FilePath { get; private set;}

        /// <summary>
        /// save file type.
        /// </summary>
        public DSFFileType FileType { get; private set; }
    }

#pragma warning restore CS1591
}
