/*
 * Loads an image from a file path through the shared Utils helper.
 */
using System.Drawing;

namespace GarleNix
{
    class ConvertImage
    {
        public static Image convertToImage(string imagePath)
        {
            return Utils.loadPictureFromPath(imagePath);
        }
    }
}
